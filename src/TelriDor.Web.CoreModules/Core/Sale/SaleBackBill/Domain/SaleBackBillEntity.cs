/*
 * Holds the header and line data of a bill as plain auto-property containers with no logic, so
 * every total, quantity and flag is whatever the caller assigns. SaleBackBillEntity carries the
 * header fields, and its Details list holds SaleBackBillDetailEntity rows. It also carries
 * user-defined header and detail entries. Nothing here keeps the header totals in step with the
 * rows. A few properties start with non-zero or non-empty defaults, and code reading an unset
 * object sees those values instead of the type's default.
 */
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill.SaleModules;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleBackBill.Domain
{
    /// <summary>
    /// Inherits SaleModules_IndexBaseModel. Reference members such as Details, MultAType,
    /// UserDefineIndex and UserDefineDetail start as null, so code that builds or reads an entity
    /// must assign or null-check them before iterating.
    /// </summary>
    public class SaleBackBillEntity : SaleModules_IndexBaseModel
    {
        public long BillNumberId { get; set; }
        public bool IsAllModify { get; set; }
        public bool IsCoreDataModify { get; set; }
        public bool IsIni { get; set; }

        public int SID { get; set; }

        public int IsImport { get; set; }

        public int KInID { get; set; }

        /// <summary>
        /// TotalInMoney and NTotalInMoney are separate auto-properties, as are the other plain and
        /// N-prefixed pairs below. Setting one never changes its partner, so callers must fill
        /// both.
        /// </summary>
        public decimal TotalInMoney { get; set; }

        public decimal NTotalInMoney { get; set; }

        /// <summary>
        /// The Ini-prefixed completion totals sit beside CompleteTotal and NCompleteTotal as
        /// independent values, and nothing here derives one from the other.
        /// </summary>
        public decimal IniCompleteTotal { get; set; }

        public decimal IniNCompleteTotal { get; set; }

        public decimal CompleteTotal { get; set; }

        public decimal NCompleteTotal { get; set; }

        public decimal TotalMoney { get; set; }

        public decimal NTotalMoney { get; set; }

        public decimal PreferenceMoney { get; set; }

        public decimal NPreferenceMoney { get; set; }

        public decimal NChargeOffTotal { get; set; }

        public decimal ChargeOffTotal { get; set; }

        public int ChargeOffBID { get; set; }

        public int ChargeOffType { get; set; }

        public decimal Tax { get; set; }

        public decimal Discount { get; set; }

        public int ARAPACID { get; set; }

        public int Atid { get; set; }

        public decimal TotalQty { get; set; }

        public string WayBillcode { get; set; }

        public string ArticlesNumber { get; set; }

        public string PackWay { get; set; }

        /// <summary>
        /// Starts at -999 instead of 0, so a freshly built entity can be told apart from one whose
        /// ImportType was explicitly set to 0. Code that reads the value should allow for this
        /// default.
        /// </summary>
        public int ImportType { get; set; } = -999;

        public List<ATypeDetailEntity> MultAType { get; set; }

        public long FromBillNumberID { get; set; }

        public int FromBillType { get; set; }

        public decimal DiscountMoney { get; set; }

        public decimal NDiscountMoney { get; set; }

        public decimal ServiceDiscountMoney { get; set; }

        public decimal NServiceDiscountMoney { get; set; }

        public decimal TaxMoney { get; set; }
        public decimal NTaxMoney { get; set; }

        /// <summary>
        /// Defaults to 9999 rather than 0. SaleBackBillOutputEntity declares AlertDay as int? with
        /// no initializer, so copying between the two must convert this non-nullable value to a
        /// nullable one, and a null back to some int.
        /// </summary>
        public int AlertDay { get; set; } = 9999;

        public bool Draft { get; set; }
        public int ModifyAuditBill { get; set; }
        public bool CostSale { get; set; }

        public int CheckIndex { get; set; }


        public int CarrierUnitID { get; set; }

        public string RedReason { get; set; }

        public int WriteOff { get; set; }

        public int Poster { get; set; }

        public string PosterName { get; set; }


        public int RedWord { get; set; }

        /// <summary>
        /// The initializer repeats bool's own default, so the flag is off unless a caller turns it
        /// on.
        /// </summary>
        public bool SkipCostPrice { get; set; } = false;

        /// <summary>
        /// WriteOffDate, CheckTime and PostTime are non-nullable, so dates that were never assigned
        /// read as DateTime.MinValue rather than null. Detecting a missing date means comparing
        /// against that value.
        /// </summary>
        public System.DateTime WriteOffDate { get; set; }

        public System.DateTime CheckTime { get; set; }

        public System.DateTime PostTime { get; set; }

        public int IsInvoiceRefer { get; set; }

        /// <summary>
        /// Nullable, unlike most money fields here, so null is distinct from a zero amount. C#
        /// arithmetic on a null decimal? yields null, e.g. InvoiceMoney + 5 stays null.
        /// </summary>
        public decimal? InvoiceMoney { get; set; }

        public decimal? NInvoiceMoney { get; set; }

        public string DeliveryAddress { get; set; }

        public bool IsLend { get; set; }

        /// <summary>
        /// Typed as IfAuditStatus here, while SaleBackBillOutputEntity exposes IfAudit as int, so
        /// mapping between them needs an explicit cast in each direction.
        /// </summary>
        public IfAuditStatus IfAudit { get; set; }

        public int Period { get; set; }

        public decimal ARTotal { get; set; }

        public decimal APTotal { get; set; }

        public decimal PreARTotal { get; set; }
        public decimal PreAPTotal { get; set; }

        public int PrePriceNum { get; set; }

        public int SettleStyle { get; set; }

        public int SettleState { get; set; }

        /// <summary>
        /// The bill's rows. Header totals such as TotalQty and TotalMoney are stored separately and
        /// are not recomputed from this list.
        /// </summary>
        public List<SaleBackBillDetailEntity> Details { get; set; }
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// Held as one string rather than a collection, so this class does no parsing of individual
        /// IDs.
        /// </summary>
        public string FileIDList { get; set; }
    }

    /// <summary>
    /// 销售退回单详细信息
    /// </summary>
    public class SaleBackBillDetailEntity
    {
        /// <summary>
        /// A plain int with no tie to the row's position in Details. It keeps whatever the caller
        /// assigns, so it does not update when rows are reordered or removed.
        /// </summary>
        public int __RowIndex { get; set; }


        /// <summary>
        /// 单据单据编号
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// BillDate, ProduceDate and ValidDate are strings, not DateTime, so no parsing or date
        /// validation happens here and the format is whatever the caller supplies.
        /// </summary>
        public string BillDate { get; set; }
        /// <summary>
        /// 商品编号
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 成本计价方法
        /// </summary>
        public int CostingMethod { get; set; }

        public string UserCode { get; set; }

        /// <summary>
        /// FullName and CostPriceSource start non-null, so string calls on a new row do not throw.
        /// UserCode, Remarks and the other strings start as null.
        /// </summary>
        public string FullName { get; set; } = string.Empty;

        public string Remarks { get; set; }

        public int ID { get; set; }

        public int TeamNo { get; set; }

        public long OldBillNumberID { get; set; }

        public int OldBillType { get; set; }

        public int OldBillID { get; set; }

        /// <summary>
        /// CostPrice, InputCostPrice and IsInputCostPrice are independent properties, and the flag
        /// does not choose between the two prices inside this class.
        /// </summary>
        public decimal CostPrice { get; set; }

        public decimal InputCostPrice { get; set; }

        public bool IsInputCostPrice { get; set; }

        public int GoodsCostOrder { get; set; }

        public string GoodsNumber { get; set; }
        
        public string ProduceDate { get; set; }
        
        public string ValidDate { get; set; }
        
        public decimal GoodsCostPrice { get; set; }
        
        public decimal GoodsCostTotal { get; set; }
        public decimal IniCompleteQTY { get; set; }

        public decimal IniCompleteTotal { get; set; }

        public decimal IniNCompleteTotal { get; set; }

        public decimal CompleteQTY { get; set; }

        public decimal CompleteTotal { get; set; }

        public decimal NCompleteTotal { get; set; }

        public int KID { get; set; }


        public int SID { get; set; }

        public string CostPriceSource { get; set; } = string.Empty;
        

        public long FromBillNumberID { get; set; }

        public int FromBillID { get; set; }

        public int FromBillType { get; set; }

        public int UID { get; set; }

        /// <summary>
        /// Qty, Price, Total and the discount and tax variants below are stored, not computed.
        /// Nothing enforces Total = Qty × Price, so Qty 2 and Price 5 may sit beside any Total the
        /// caller sets.
        /// </summary>
        public decimal Qty { get; set; }

        public decimal Price { get; set; }

        public decimal NPrice { get; set; }

        public decimal Total { get; set; }

        public decimal NTotal { get; set; }

        public decimal Discount { get; set; }

        public decimal DiscountPrice { get; set; }

        public decimal NDiscountPrice { get; set; }

        public decimal DiscountTotal { get; set; }

        public decimal NDiscountTotal { get; set; }

        public decimal Tax { get; set; }

        public decimal TaxPrice { get; set; }

        public decimal NTaxPrice { get; set; }

        public decimal TaxTotal { get; set; }

        public decimal NTaxTotal { get; set; }

        public decimal TaxMoney { get; set; }

        public decimal NTaxMoney { get; set; }


        /// <summary>
        /// MQty, MUnitRate and the M-prefixed prices are stored apart from Qty and the plain
        /// prices. This class computes neither set from the other, so a caller changing Qty must
        /// update MQty itself.
        /// </summary>
        public int MUID { get; set; }

        public bool IsBaseUnitID { get; set; }

        public decimal MQty { get; set; }

        public decimal MUnitRate { get; set; }

        public string MUnitMsg { get; set; }

        public decimal MPrice { get; set; }

        public decimal NMPrice { get; set; }

        public decimal MDiscountPrice { get; set; }

        public decimal NMDiscountPrice { get; set; }

        public decimal MTaxPrice { get; set; }

        public decimal NMTaxPrice { get; set; }

        public int FloatUID { get; set; }

        public decimal FloatUnitRate { get; set; }

        public string FloatUnitMsg { get; set; }

        public string FloatUnit { get; set; }

        public decimal FloatQty { get; set; }

        public int CargoID { get; set; }

        public int ItemID { get; set; }

        /// <summary>
        /// These invoice quantities and amounts are non-nullable, unlike InvoiceMoney on
        /// SaleBackBillEntity, so an unset row reads as zero.
        /// </summary>
        public decimal InvoiceQty { get; set; }

        public decimal InvoiceFloatQty { get; set; }

        public decimal InvoiceMoney { get; set; }

        public decimal NInvoiceMoney { get; set; }

        public int EID { get; set; }

        public bool IsGift { get; set; }

        public decimal ReferCostPrice { get; set; }

        public string PriceSource { get; set; }

        public int PriceStyle { get; set; }

        public string PromotionIDs { get; set; }

        public bool IfPromotion { get; set; }
        public int ShowOrder { get; set; }

        public bool Draft { get; set; }
        public bool IsIni { get; set; }

        public int RedWord { get; set; }

        public string Serial { get; set; }

        public bool IsService { get; set; }

        public string Remarks1 { get; set; }

        public string Remarks2 { get; set; }

        public int PBUsercodeID { get; set; }

        /// <summary>
        /// Declared as int rather than bool, so any integer is stored as given and readers decide
        /// how to interpret it.
        /// </summary>
        public int IfInvoice { get; set; }
    }
}

/*
 * Holds the input form of one bill as two plain data classes: a header that extends
 * BuyModules_IndexBaseModel and a line class. The header carries its lines in Details,
 * multi-account entries in MultAType, and custom-field data in UserDefineIndex and
 * UserDefineDetail, so a single object holds a whole bill. Neither class has logic or validation,
 * so every value stays exactly as the caller set it. List properties are not initialised and stay
 * null until assigned. Many amounts come in pairs, such as TotalMoney and NTotalMoney, and nothing
 * here links the two values of a pair.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill.BuyModules;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyBackBill.Domain
{
    /// <summary>
    /// 采购退货单(表头)(输入)
    /// </summary>
    public class BuyBackBillEntity : BuyModules_IndexBaseModel
    {
        /// <summary>
        /// 多账户
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        public bool IsAllModify { get; set; }

        public bool IsCoreDataModify { get; set; }

        public int KInID { get; set; }

        public int KOutID { get; set; }

        public int Poster { get; set; }

        /// <summary>
        /// CheckTime and Posttime are non-nullable DateTime values, so an unset value reads as
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime CheckTime { get; set; }

        public DateTime Posttime { get; set; }

        public decimal TotalMoney { get; set; }

        public decimal NTotalMoney { get; set; }

        public decimal DiscountMoney { get; set; }

        public decimal NDiscountMoney { get; set; }

        public decimal ServiceDiscountMoney { get; set; }

        public decimal NServiceDiscountMoney { get; set; }

        public decimal TaxMoney { get; set; }

        public decimal NTaxMoney { get; set; }

        public decimal TotalInMoney { get; set; }

        public decimal NTotalInMoney { get; set; }

        public decimal IniCompleteTotal { get; set; }

        public decimal IniNCompleteTotal { get; set; }

        public decimal CompleteTotal { get; set; }

        public decimal NCompleteTotal { get; set; }

        public decimal PreferenceMoney { get; set; }

        public decimal NPreferenceMoney { get; set; }

        public int ChargeOffBID { get; set; }

        public int ChargeOffType { get; set; }

        public decimal ChargeOffTotal { get; set; }

        public decimal NChargeOffTotal { get; set; }

        public decimal TotalQty { get; set; }

        public decimal Discount { get; set; }

        public decimal Tax { get; set; }

        public int Period { get; set; }

        public string RedReason { get; set; }

        public bool Draft { get; set; }

        /// <summary>
        /// IfAudit uses the IfAuditStatus enum here, while the output header stores it as a plain
        /// int, so copying between the two types needs a cast.
        /// </summary>
        public IfAuditStatus IfAudit { get; set; }

        /// <summary>
        /// RedWord is a string here and on the line type, but an int on BuyBackBillOutputEntity.
        /// </summary>
        public string RedWord { get; set; }

        public bool IfYearBill { get; set; }

        public bool IfStopMoney { get; set; }

        /// <summary>
        /// SettleStyle, SettleState and PrePriceNum are ints here but strings on the output header,
        /// so copying values across needs a conversion in each direction.
        /// </summary>
        public int SettleStyle { get; set; }

        public int SettleState { get; set; }

        public int PrePriceNum { get; set; }

        /// <summary>
        /// AlertDay cannot be null here, so an unset value reads as 0, whereas the output header
        /// declares it as int?.
        /// </summary>
        public int AlertDay { get; set; }

        /// <summary>
        /// IsInvoiceRefer is an int, not a bool like the nearby flags, and nothing here limits its
        /// range.
        /// </summary>
        public int IsInvoiceRefer { get; set; }
        public decimal InvoiceMoney { get; set; }

        public decimal NInvoiceMoney { get; set; }

        /// <summary>
        /// FromBillNumberID is a long, matching the long OldBillNumberID on each line, while the
        /// type code beside it is an int.
        /// </summary>
        public long FromBillNumberID { get; set; }
        public int FromBillType { get; set; }

        public bool IsLend { get; set; }

        public bool IsFromPos { get; set; }
        /// <summary>
        /// ImportType starts at -999 instead of 0, so an object whose caller never set it can be
        /// told apart from one explicitly set to 0.
        /// </summary>
        public int ImportType { get; set; } = -999;

        public int ATID { get; set; }
        public int ARAPACID { get; set; }
        public string WayBillcode { get; set; }
        public string ArticlesNumber { get; set; }
        public string PackWay { get; set; }
        public int CarrierUnitID { get; set; }
        public string DeliveryAddress { get; set; }

        /// <summary>
        /// Reverser and ReverseDate exist only on this input header, and the output header has
        /// WriteOff and WriteOffDate in their place.
        /// </summary>
        public int Reverser { get; set; }
        public DateTime ReverseDate { get; set; }
        public decimal ARTotal { get; set; }
        public decimal APTotal { get; set; }
        public decimal PreARTotal { get; set; }
        public decimal PreAPTotal { get; set; }
        public int CheckIndex { get; set; }
        /// <summary>
        /// Details is null until the caller assigns a list, so code that iterates it must check for
        /// null first. Nothing here sums the lines into TotalQty or TotalMoney.
        /// </summary>
        public List<BuyBackBillDetailEntity> Details { get; set; }

        /// <summary>
        /// 采购退货单自定义项表头
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 采购退货单自定义项表体
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
        /// <summary>
        /// SkipVirtualStock, FileIDList and IsImport appear only on this input header and have no
        /// field of the same name on the output header.
        /// </summary>
        public bool SkipVirtualStock { get; set; }

        public string FileIDList { get; set; }

        public int IsImport { get; set; }

    }

    /// <summary>
    /// 采购退货单(表体)(输入)
    /// </summary>
    public class BuyBackBillDetailEntity
    {
        /// <summary>
        /// 创建时使用的临时ID，类似RowID
        /// </summary>
        public int __RowIndex { get; set; }
        /// <summary>
        /// This line class has no base class, so every line value it accepts is declared here,
        /// unlike the output line type.
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// BillDate, ProduceDate and ValidDate are plain strings, so this class accepts any text
        /// and checks no format.
        /// </summary>
        public string BillDate { get; set; }

        public int PID { get; set; }

        public int CostingMethod { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        public string Remarks { get; set; }

        public int TeamNo { get; set; }

        public int ID { get; set; }

        public int OldBillID { get; set; }

        /// <summary>
        /// 源单单据编号
        /// </summary>
        public long OldBillNumberID { get; set; }

        public int OldBillType { get; set; }

        /// <summary>
        /// InputCostPrice and IsInputCostPrice are independent properties, so a price can be set
        /// while the flag is false.
        /// </summary>
        public decimal InputCostPrice { get; set; }

        public int GoodsCostOrder { get; set; }

        public string RedWord { get; set; }

        public string GoodsNumber { get; set; }

        public string ProduceDate { get; set; }

        public string ValidDate { get; set; }

        public decimal GoodsCostPrice { get; set; }

        public bool IsInputCostPrice { get; set; }

        public decimal IniCompleteQTY { get; set; }

        public decimal IniCompleteTotal { get; set; }

        public decimal IniNCompleteTotal { get; set; }

        public decimal CompleteQTY { get; set; }

        public decimal CompleteTotal { get; set; }

        public decimal NCompleteTotal { get; set; }

        public int KID { get; set; }

        public int SID { get; set; }

        public decimal CostPrice { get; set; }

        public int UID { get; set; }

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
        /// MUID, MQty, MUnitRate and the M-prefixed prices are separate properties from UID, Qty
        /// and Price, and no arithmetic here keeps them consistent with each other.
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

        public decimal FloatQty { get; set; }

        public int CargoID { get; set; }

        public int ItemID { get; set; }

        public decimal InvoiceQty { get; set; }

        public decimal InvoiceFloatQty { get; set; }


        public decimal InvoiceMoney { get; set; }

        public decimal NInvoiceMoney { get; set; }

        public bool IsGift { get; set; }

        public int PriceStyle { get; set; }

        public bool Draft { get; set; }

        public bool IsIni { get; set; }

        public string PriceSource { get; set; }

        public int ShowOrder { get; set; }

        public string MunitCode { get; set; }

        public int IfInvoice { get; set; }


        /// <summary>
        /// Serial is a single string, with IfSerial and SerialLength beside it as ints. The output
        /// line keeps Serial but has a string HasSerial instead of these two.
        /// </summary>
        public string Serial { get; set; }


        public int IfSerial { get; set; }

        public int SerialLength { get; set; }

        public bool IsService { get; set; }

        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }

        /// <summary>
        /// PBUsercodeID appears only on this input line type.
        /// </summary>
        public int PBUsercodeID { get; set; }
    }


}

/*
 * Holds the header and line data of a bill as returned output: SaleBackBillOutputEntity plus a
 * Details list of SaleBackBillOutputDetailEntity rows. Next to many IDs it adds display text, such
 * as KInFullName, CarrierunitFullname, PosterName, SFullName and EUserCode, and it also adds
 * ArapBalance and WithFile. It omits members of SaleBackBillEntity such as IsAllModify,
 * UserDefineIndex and FileIDList. Several shared fields differ in type or spelling, so copying
 * between the two needs per-field handling rather than a plain name match.
 */
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Models.Bill.SaleModules;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleBackBill.Domain
{
    public class SaleBackBillOutputEntity : SaleModules_IndexBaseModel
    {
        /// <summary>
        /// KInID and KInFullName are set independently, so changing the ID does not refresh the
        /// name.
        /// </summary>
        public int KInID { get; set; }
        
        public string KInFullName { get; set; }

        public int WithFile { get; set; }

        /// <summary>
        /// Spelled TotalInmoney here but TotalInMoney on SaleBackBillEntity. C# names are
        /// case-sensitive, so this, Totalmoney and Preferencemoney are different identifiers from
        /// their counterparts.
        /// </summary>
        public decimal TotalInmoney { get; set; }
        
        public decimal NTotalInmoney { get; set; }

        public decimal CompleteTotal { get; set; }

        public decimal NCompleteTotal { get; set; }
        
        public decimal Totalmoney { get; set; }
        
        public decimal NTotalmoney { get; set; }

        public decimal Preferencemoney { get; set; }

        public decimal NPreferencemoney { get; set; }
        
        public decimal NChargeOffTotal { get; set; }

        public decimal ChargeOffTotal { get; set; }

        public int ChargeOffBID { get; set; }

        public int ChargeOffType { get; set; }

        public decimal Tax { get; set; }

        public decimal Discount { get; set; }

        public int ARAPACID { get; set; }

        public int Atid { get; set; }

        public decimal TotalQty { get; set; }

        public string PackWay { get; set; }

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
        /// Same -999 default as SaleBackBillEntity.ImportType, so an unset output and an unset
        /// input agree on this field.
        /// </summary>
        public int ImportType { get; set; } = -999;

        public bool Draft { get; set; }
        
        public int ModifyAuditBill { get; set; }
        
        public bool CostSale { get; set; }
        
        public int CheckIndex { get; set; }
        
        
        
        public int CarrierUnitID { get; set; }

        /// <summary>
        /// Stored beside CarrierUnitID and not looked up from it here. Its casing also differs from
        /// the ID's name.
        /// </summary>
        public string CarrierunitFullname { get; set; }
        
        public string RedReason { get; set; }

        public int WriteOff { get; set; }

        public int Poster { get; set; }

        public string PosterName { get; set; }

        public int RedWord { get; set; }

        /// <summary>
        /// Non-nullable like the input's dates, so unassigned values read as DateTime.MinValue.
        /// </summary>
        public System.DateTime WriteOffDate { get; set; }

        public System.DateTime CheckTime { get; set; }

        public System.DateTime PostTime { get; set; }

        public int IsInvoiceRefer { get; set; }

        public decimal? InvoiceMoney { get; set; }

        public decimal? NInvoiceMoney { get; set; }

        public string DeliveryAddress { get; set; }

        public bool IsLend { get; set; }
        
        /// <summary>
        /// A plain int here, while the input entity uses IfAuditStatus. Casting an enum value gives
        /// its underlying integer.
        /// </summary>
        public int IfAudit { get; set; }
        
        /// <summary>
        /// Nullable with no initializer, so a new output object holds null where a new
        /// SaleBackBillEntity holds 9999.
        /// </summary>
        public int? AlertDay { get; set; }
        
        public int Period { get; set; }

        public int PrePriceNum { get; set; }    

        public decimal ARTotal { get; set; }

        public decimal APTotal { get; set; }
        
        public decimal PreARTotal { get; set; }
       
        public decimal PreAPTotal { get; set; }
        
        /// <summary>
        /// Has no counterpart on SaleBackBillEntity and is not derived here from ARTotal, APTotal
        /// or their Pre- values. It holds whatever the caller assigns.
        /// </summary>
        public decimal ArapBalance { get; set; }

        public int SettleStyle { get; set; }

        public int SettleState { get; set; }

        /// <summary>
        /// Null until assigned, so callers iterating it must handle that case.
        /// </summary>
        public List<SaleBackBillOutputDetailEntity> Details { get; set; }
    }

    /// <summary>
    /// Unlike SaleBackBillDetailEntity, this row type inherits SaleModules_DetailsBaseModel. Shared
    /// row fields come from that base, and only the extra ones are declared below.
    /// </summary>
    public class SaleBackBillOutputDetailEntity : SaleModules_DetailsBaseModel
    {
        public int TeamNo { get; set; }

        public long OldBillNumberID { get; set; }

        public int OldBillType { get; set; }

        public int OldBillID { get; set; }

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

        /// <summary>
        /// SID with SFullName, like EID with EUserCode and EFullName, pairs an ID with separately
        /// held display text, and nothing here keeps them in step.
        /// </summary>
        public int SID { get; set; }

        public string SFullName { get; set; }

        public long FromBillNumberID { get; set; }

        public int FromBillID { get; set; }

        public int FromBillType { get; set; }

        public decimal InvoiceQty { get; set; }

        public decimal InvoiceFloatQty { get; set; }

        public decimal InvoiceMoney { get; set; }

        public decimal NInvoiceMoney { get; set; }

        public int IfInvoice { get; set; }

        public int EID { get; set; }

        public string EUserCode { get; set; }
        public string EFullName { get; set; }

        public bool IsGift { get; set; }

        public int PriceStyle { get; set; }

        public string PromotionIDs { get; set; }
        
        public bool Draft { get; set; }
        
        public int RedWord { get; set; }

        public string Serial { get; set; }

        /// <summary>
        /// A string rather than a bool, stored next to Serial, so any true or false reading of it
        /// is up to the consumer.
        /// </summary>
        public string HasSerial { get; set; }

        public string Remarks1 { get; set; }

        public string Remarks2 { get; set; }
    }
}

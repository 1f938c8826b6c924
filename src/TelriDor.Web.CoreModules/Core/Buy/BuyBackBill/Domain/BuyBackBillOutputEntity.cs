/*
 * Holds the output form of the same bill, with a header that extends BuyModules_IndexBaseModel and
 * a line class that extends BuyModules_DetailsBaseDto. The header holds its lines in Details and
 * multi-account entries in MultAType, plus name strings such as KOutFullName and PosterName that
 * the input header lacks. Several fields share names with BuyBackBillEntity but have different
 * types, so values cannot be copied across by plain assignment. Neither class has logic, and the
 * lists stay null until assigned.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Models.Bill.BuyModules;


namespace TelriDor.Web.CoreModules.Core.Buy.BuyBackBill.Domain
{
    /// <summary>
    /// 采购退货单(表头)(输出)
    /// </summary>
    public class BuyBackBillOutputEntity : BuyModules_IndexBaseModel
    {
        public int KInID { get; set; }

        public int KOutID { get; set; }

        public int Poster { get; set; }

        /// <summary>
        /// WithFile exists only on this output header.
        /// </summary>
        public int WithFile { get; set; }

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
        /// IfAudit is an int here, not the IfAuditStatus enum used on input, so readers compare raw
        /// numbers rather than named values.
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// RedWord is an int on this header, but a string on both line types and on the input
        /// header.
        /// </summary>
        public int RedWord { get; set; }

        public bool IfYearBill { get; set; }

        public bool IfStopMoney { get; set; }

        /// <summary>
        /// SettleStyle, SettleState and PrePriceNum are strings here, though they are ints on
        /// input, so reading them back as numbers requires parsing.
        /// </summary>
        public string SettleStyle { get; set; }

        public string SettleState { get; set; }

        public string PrePriceNum { get; set; }

        /// <summary>
        /// AlertDay is nullable here, so a missing value can be null rather than 0 as on the input
        /// header.
        /// </summary>
        public int? AlertDay { get; set; }

        public int IsInvoiceRefer { get; set; }
        public decimal InvoiceMoney { get; set; }

        public decimal NInvoiceMoney { get; set; }

        public long FromBillNumberID { get; set; }
        public int FromBillType { get; set; }
        public bool IsLend { get; set; }
        public bool IsFromPos { get; set; }
        public int ImportType { get; set; }

        public int ATID { get; set; }
        public int ARAPACID { get; set; }
        public string WayBillcode { get; set; }
        public string ArticlesNumber { get; set; }
        public string PackWay { get; set; }
        public int CarrierUnitID { get; set; }
        /// <summary>
        /// CarrierunitFullname carries a name string beside CarrierUnitID and has no input
        /// counterpart.
        /// </summary>
        public string CarrierunitFullname { get; set; }
        public string DeliveryAddress { get; set; }

        /// <summary>
        /// WriteOff and WriteOffDate appear where the input header has Reverser and ReverseDate.
        /// WriteOffDate reads as DateTime.MinValue when unset.
        /// </summary>
        public int WriteOff { get; set; }

        public DateTime WriteOffDate { get; set; }
        public decimal ARTotal { get; set; }
        public decimal APTotal { get; set; }
        public decimal PreARTotal { get; set; }
        /// <summary>
        /// KOutFullName, ArapacidName, PosterName and AuditorName are output-only strings, returned
        /// next to numeric ids such as KOutID and Poster.
        /// </summary>
        public string KOutFullName { get; set; }
        public string ArapacidName { get; set; }
        public string PosterName { get; set; }
        public string AuditorName { get; set; }
        public decimal PreAPTotal { get; set; }
        public int CheckIndex { get; set; }
        /// <summary>
        /// Details holds BuyBackBillDetailOutputEntity lines and is null until assigned.
        /// </summary>
        public List<BuyBackBillDetailOutputEntity> Details { get; set; }
        public List<ATypeDetailEntity> MultAType { get; set; }
    }

    /// <summary>
    /// Adds the line values listed below to BuyModules_DetailsBaseDto. Unlike the input line type,
    /// it declares no __RowIndex, unit or tax-price fields of its own.
    /// </summary>
    public class BuyBackBillDetailOutputEntity : BuyModules_DetailsBaseDto
    {
        public int TeamNo { get; set; }

        public int OldBillID { get; set; }

        public long OldBillNumberID { get; set; }

        public int OldBillType { get; set; }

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

        public decimal CostPrice { get; set; }

        public decimal InvoiceQty { get; set; }

        public decimal InvoiceFloatQty { get; set; }


        public decimal InvoiceMoney { get; set; }

        public decimal NInvoiceMoney { get; set; }

        public int IfInvoice { get; set; }

        public bool IsGift { get; set; }

        public int PriceStyle { get; set; }

        public bool Draft { get; set; }
        /// <summary>
        /// Serial is kept as on input, but HasSerial is a string rather than the two ints IfSerial
        /// and SerialLength used there.
        /// </summary>
        public string Serial { get; set; }

        public string HasSerial { get; set; }

        public string Remarks1 { get; set; }

        public string Remarks2 { get; set; }
    }
}

/*
 * Holds a sale goods exchange bill in output form, building on SaleModules_IndexBaseModel with
 * stock sides, totals, settlement, logistics and account fields. Compared with
 * SaleGoodsExchangeBillEntity, several times become DateTime, IfAudit becomes an int, and RedWord
 * and the settle fields become strings. Lines use SaleGoodsExchangeBillOutputDetailEntity in
 * DetailsIn and DetailsOut. Like the input entity, it has no behaviour, so any conversion between
 * the two shapes happens elsewhere.
 */
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Models.Bill.SaleModules;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleGoodsExchangeBill.Domain
{
    public class SaleGoodsExchangeBillOutputEntity : SaleModules_IndexBaseModel
    {
        public int KInID { get; set; }
        public string KInFullName { get; set; }
        public int KOutID { get; set; }
        public string KOutFullName { get; set; }
        public int Poster { get; set; }
        public string PosterName { get; set; }
        /// <summary>
        /// Non-nullable DateTime, so a bill never checked or posted reads as DateTime.MinValue
        /// unless the caller assigns something else.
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
        public int IfAudit { get; set; }
        public string RedWord { get; set; }
        public bool IfYearBill { get; set; }
        public bool IfStopMoney { get; set; }
        /// <summary>
        /// Strings here while the input entity keeps these as ints defaulting to 0, so values must
        /// be converted when mapping either way.
        /// </summary>
        public string SettleStyle { get; set; }
        public string SettleState { get; set; }
        public string PrePriceNum { get; set; }
        /// <summary>
        /// Nullable here but a plain int on the input entity, so null is possible only on this
        /// side.
        /// </summary>
        public int? AlertDay { get; set; }
        public int IsInvoiceRefer { get; set; }
        public decimal InvoiceMoney { get; set; }
        public decimal NInvoiceMoney { get; set; }
        public int FromBillNumberID { get; set; }
        public int FromBillType { get; set; }
        public bool CostSale { get; set; }
        public bool IsLend { get; set; }
        public bool IsFromPos { get; set; }
        public int ATID { get; set; }
        public int ARAPACID { get; set; }
        // 物流运输信息
        public string WayBillcode { get; set; }
        public string ArticlesNumber { get; set; }
        public string PackWay { get; set; }
        public int CarrierUnitID { get; set; }
        /// <summary>
        /// Adds the carrier's name next to CarrierUnitID; the input entity carries only the id.
        /// </summary>
        public string CarrierunitFullname { get; set; }
        public string DeliveryAddress { get; set; }

        public int Reverser { get; set; }
        /// <summary>
        /// Non-nullable like CheckTime, so an unreversed bill defaults to DateTime.MinValue rather
        /// than null.
        /// </summary>
        public DateTime ReverseDate { get; set; }

        public decimal ARTotal { get; set; }
        public decimal APTotal { get; set; }
        public decimal PreARTotal { get; set; }
        public decimal PreAPTotal { get; set; }
        public int ModifyAuditBill { get; set; }
        /// <summary>
        /// Uses the same -999 starting value as the input entity, so an unassigned import type
        /// stays recognisable after mapping.
        /// </summary>
        public int ImportType { get; set; } = -999;

        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// Both line lists start as null, so callers must check before enumerating them.
        /// </summary>
        public List<SaleGoodsExchangeBillOutputDetailEntity> DetailsIn { get; set; }
        public List<SaleGoodsExchangeBillOutputDetailEntity> DetailsOut { get; set; }
        public int CheckIndex { get; set; }
    }
}

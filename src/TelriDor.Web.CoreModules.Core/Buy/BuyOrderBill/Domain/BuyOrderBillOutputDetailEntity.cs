/*
 * Describes one line of a purchase order as returned to callers. It extends
 * BuyModules_DetailsBaseModel with copies of header values (BillType, BillDate, SID), alert and
 * delay settings, received (Reach) quantities and totals, and the From, Request and Ask bill
 * number and ID pairs. It also carries goods-lot data and stop and allot flags. It is a plain
 * property bag with no behaviour.
 */
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.BuyModules;
using TelriDor.Web.Models.Enum;


namespace TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain
{
public    class BuyOrderBillOutputDetailEntity: BuyModules_DetailsBaseModel
    {
        /// <summary>
        /// BillType is an int here, while FromBillType in the same class uses the BillType enum.
        /// </summary>
        public int BillType { get; set; }

        public string BillDate { get; set; }

        public int SID { get; set; }

        public bool CanAlert { get; set; }

        /// <summary>
        /// DelayType is an int and DelayDate is a string here, unlike the string and DateTime on
        /// BuyOrderBillEntity, so mapping between them needs conversions.
        /// </summary>
        public int DelayType { get; set; }

        public int DelayDay { get; set; }

        public string DelayDate { get; set; }

        public bool IsStopAlarm { get; set; }
        public string ReachDate { get; set; }

        public decimal ReachQty { get; set; }

        public decimal ReachFloatQty { get; set; }

        public decimal ReachDiscountTotal { get; set; }

        public decimal ReachNDiscountTotal { get; set; }

        public decimal ReachTaxTotal { get; set; }

        public decimal ReachNTaxTotal { get; set; }

        public decimal ReferQty { get; set; }

        /// <summary>
        /// FromBillNumberID, RequestBillNumberID and AskBillNumberID are int, while
        /// BuyOrderBillEntity.BillNumberId is long, so a bill number above int.MaxValue cannot be
        /// held here.
        /// </summary>
        public int FromBillNumberID { get; set; }

        public int FromBillID { get; set; }

        public BillType FromBillType { get; set; }

        public int RequestBillNumberID { get; set; }

        public int RequestBillID { get; set; }

        public int AskBillNumberID { get; set; }

        public int AskBillID { get; set; }
        public decimal GoodsCostPrice { get; set; }

        public int GoodsCostOrder { get; set; }

        public string GoodsNumber { get; set; }

        public string ProduceDate { get; set; }

        public string ValidDate { get; set; }

        public bool IsGift { get; set; }

        public bool IsStop { get; set; }

        public string StopReason { get; set; }

        public bool IsGoodsBillRefer { get; set; }

        public bool IsDone { get; set; }

        public int PriceRuleID { get; set; }

        public int PriceDetailID { get; set; }

        public bool IsAllotBillRefer { get; set; }
        public bool IsAllotDone { get; set; }
    }

}

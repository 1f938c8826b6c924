/*
 * Holds one detail line of an order as returned by an order query. It is flattened so that each
 * row carries its own bill keys (BillNumberID, BillType, BillCode, BillDate), product identity and
 * names, prices and totals in several forms, unit data, received amounts, outstanding quantities
 * and lot and serial settings. It implements a long list of interfaces, so it can be passed
 * wherever any of those interface types is expected. No member has logic.
 * OrdersQueryEntity.Details holds a list of these.
 */
using TelriDor;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Inventory;


namespace TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain
{
    public class OrdersQueryDetailsEntity : IPtypeEntityAgreeOn_Long, IPtypeEntityBaseAgreeOn<long>, IAgreeOn, IModel, IPtypePropertyAgreeOn, IBillSerialEntityAgreeOn, IBillDetailsIDAgreeOn, IBillDetailsIDAgreeOn<int>, IEntity
    {
        public string Serial { get; set; }

        public string Remarks1 { get; set; }

        public string Remarks2 { get; set; }

        public int __RowIndex { get; set; }

        /// <summary>
        /// BillNumberID is a long while the line's own ID is an int.
        /// </summary>
        public long BillNumberID { get; set; }

        public int BillType { get; set; }

        public string BillDate { get; set; }

        public int ID { get; set; }

        public long PID { get; set; }

        public int CostingMethod { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        public int KID { get; set; }

        public string KFullname { get; set; }

        public int SID { get; set; }

        public int UID { get; set; }

        public decimal Qty { get; set; }

        /// <summary>
        /// Price, DiscountPrice and TaxPrice each have an N-prefixed twin and a matching Total
        /// pair. The class only stores these values, so keeping the totals consistent with Qty and
        /// the prices is up to whoever fills the row.
        /// </summary>
        public decimal Price { get; set; }

        public decimal NPrice { get; set; }

        public decimal Total { get; set; }

        public decimal NTotal { get; set; }

        public decimal Discount { get; set; }

        /// <summary>
        /// Three outstanding quantities are kept apart: NoCompleteQty, NoCompleteOrderQty and
        /// NoCompleteAllotQty. None of them is derived from another here.
        /// </summary>
        public decimal NoCompleteQty { get; set; }

        public decimal NoCompleteOrderQty { get; set; }

        public decimal NoCompleteAllotQty { get; set; }

        public string BillCode { get; set; }

        public string Remarks { get; set; }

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

        public string Unit { get; set; }

        /// <summary>
        /// The M-prefixed fields (MUID, MQty, MUnitRate, MPrice and the rest) form a second unit
        /// view of the line beside UID, Qty and Price. The rate is only stored, not applied, so
        /// changing Qty does not update MQty.
        /// </summary>
        public int MUID { get; set; }

        public bool IsBaseUnitID { get; set; }

        public string CustomerCode { get; set; }

        public decimal MQty { get; set; }

        public decimal MUnitRate { get; set; }

        public string MUnitMsg { get; set; }

        public string Munit { get; set; }

        public decimal MPrice { get; set; }

        public decimal NMPrice { get; set; }

        public decimal MDiscountPrice { get; set; }

        public decimal NMDiscountPrice { get; set; }

        public decimal MTaxPrice { get; set; }

        public decimal NMTaxPrice { get; set; }

        /// <summary>
        /// The Float-prefixed group likewise stores its own unit ID, rate, text and quantity,
        /// independently of Qty.
        /// </summary>
        public int FloatUID { get; set; }

        public decimal FloatUnitRate { get; set; }

        public string FloatUnitMsg { get; set; }

        public string FloatUnit { get; set; }

        public decimal FloatQty { get; set; }

        public string ReachDate { get; set; }

        /// <summary>
        /// These Reach fields carry the same names and types as those on
        /// BuyOrderBillOutputDetailEntity, so they can be copied across directly.
        /// </summary>
        public decimal ReachQty { get; set; }

        public decimal ReachFloatQty { get; set; }

        public decimal ReachDiscountTotal { get; set; }

        public decimal ReachNDiscountTotal { get; set; }

        public decimal ReachTaxTotal { get; set; }

        public decimal ReachNTaxTotal { get; set; }

        public decimal ReferQty { get; set; }

        public string Comment { get; set; }

        public int CargoID { get; set; }

        public string CargoFullname { get; set; }

        public int ItemTypeID { get; set; }

        public int ItemID { get; set; }

        public decimal GoodsCostPrice { get; set; }

        public int GoodsCostOrder { get; set; }

        public string GoodsNumber { get; set; }

        public string ProduceDate { get; set; }

        public string ValidDate { get; set; }

        public bool IsGift { get; set; }

        public bool IsService { get; set; }

        public string PriceSource { get; set; }

        public int ShowOrder { get; set; }

        public bool IfUseGoodsNum { get; set; }

        /// <summary>
        /// IfSerial is an int while IfUseGoodsNum is a bool, so the two flags are tested
        /// differently.
        /// </summary>
        public int IfSerial { get; set; }

        public int SerialLength { get; set; }

        public bool IsStop { get; set; }

        public string ItemName { get; set; }

        public string MunitCode { get; set; }

        /// <summary>
        /// IsAllotBillRefer, IsAllotDone and AllotQty are the same allot fields that the output
        /// entities expose.
        /// </summary>
        public bool IsAllotBillRefer { get; set; }

        public bool IsAllotDone { get; set; }

        public decimal AllotQty { get; set; }

        public bool StopBuy { get; set; }

    }
}

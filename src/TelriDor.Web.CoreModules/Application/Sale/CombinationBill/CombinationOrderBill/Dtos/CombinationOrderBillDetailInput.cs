/*
 * Carries one ordinary goods row of a combination sales order, which Save maps to
 * CombinationOrderBillDetailEntity. These rows, not the combination rows, feed the header totals:
 * before mapping, CaculateMoney sums their Qty, TaxTotal and NTaxTotal. Apart from the pricing and
 * unit fields shared with combination rows, they add GoodsNumber, ProduceDate, ValidDate, the
 * Reach amounts, LockNumber, OrderBillID and FromCombinePID.
 */
namespace TelriDor.Web.CoreModules.Application.Sale.CombinationBill.CombinationOrderBill.Dtos
{
    using Galbenia.AutoMappers;
    using TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationOrderBill.Domain;
    using TelriDor.Web.FrameWorks.Dtos;
    using TelriDor.Web.Models;

    /// <summary>
    /// 销售订单详细信息
    /// </summary>
    [CreateMapToAttribute(typeof(CombinationOrderBillDetailEntity))]
    public class CombinationOrderBillDetailInput
    {
        public int __RowIndex { get; set; }

        public long? BillNumberId { get; set; }

        public int? PID { get; set; }

        public int CostingMethod { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        /// <summary>
        /// ReachQty through ReachNTaxTotal mirror the row's quantity and amount fields. They are
        /// mapped as sent, and the service does not recompute them.
        /// </summary>
        public decimal? ReachQty { get; set; }

        public decimal? ReachFloatQty { get; set; }

        public decimal? ReachDiscountTotal { get; set; }

        public decimal? ReachNDiscountTotal { get; set; }

        public decimal? ReachTaxTotal { get; set; }

        public decimal? ReachNTaxTotal { get; set; }

        public string Remarks { get; set; }

        public int? ID { get; set; }

        /// <summary>
        /// The two bill types are typed differently: an enum for this row and a nullable int in
        /// FromBillType for the source bill.
        /// </summary>
        public BillType BillType { get; set; }

        public int? KID { get; set; }

        public string KFullName { get; set; }

        public int? SID { get; set; }

        public long? FromBillNumberID { get; set; }

        public int? FromBillID { get; set; }

        public int? FromBillType { get; set; }

        public long? RequestBillNumberID { get; set; }

        public int? RequestBillID { get; set; }

        public long? AskBillNumberID { get; set; }

        public int? AskBillID { get; set; }

        public int? UID { get; set; }

        /// <summary>
        /// This is summed into the header TotalQty, and a null value adds 0.
        /// </summary>
        public decimal? Qty { get; set; }

        public decimal? Price { get; set; }

        public decimal? NPrice { get; set; }

        public decimal? Total { get; set; }

        public decimal? NTotal { get; set; }

        public decimal? Discount { get; set; }

        public decimal? DiscountPrice { get; set; }

        public decimal? NDiscountPrice { get; set; }

        public decimal? DiscountTotal { get; set; }

        public decimal? NDiscountTotal { get; set; }

        public decimal? Tax { get; set; }

        public decimal? TaxPrice { get; set; }

        public decimal? NTaxPrice { get; set; }

        /// <summary>
        /// Summed into the header TotalMoney, while NTaxTotal below is summed into NTotalMoney;
        /// nulls add 0.
        /// </summary>
        public decimal? TaxTotal { get; set; }

        public decimal? NTaxTotal { get; set; }

        public decimal? TaxMoney { get; set; }

        public decimal? NTaxMoney { get; set; }

        public int? MUID { get; set; }

        public bool IsBaseUnitID { get; set; }

        public decimal? MQty { get; set; }

        public decimal? MUnitRate { get; set; }

        public string MUnitMsg { get; set; }

        public decimal? MPrice { get; set; }

        public decimal? NMPrice { get; set; }

        public decimal? MDiscountPrice { get; set; }

        public decimal? NMDiscountPrice { get; set; }

        public decimal? MTaxPrice { get; set; }

        public decimal? NMTaxPrice { get; set; }

        public int? FloatUID { get; set; }

        public decimal? FloatUnitRate { get; set; }

        public string FloatUnitMsg { get; set; }

        /// <summary>
        /// 浮动单位
        /// </summary>
        public string FloatUnit { get; set; }

        /// <summary>
        ///  浮动数量
        /// </summary>
        public decimal? FloatQty { get; set; }

        public int? ItemID { get; set; }

        public decimal? GoodsCostPrice { get; set; }

        public int? GoodsCostOrder { get; set; }

        /// <summary>
        /// GoodsNumber, ProduceDate and ValidDate exist only on detail rows. The dates are plain
        /// strings, so nothing here parses them.
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 有效日期
        /// </summary>
        public string ValidDate { get; set; }

        public bool IsGift { get; set; }

        public decimal? ReferQty { get; set; }

        public int? CargoID { get; set; }

        public string CargoFullName { get; set; }

        /// <summary>
        /// 价格来源方式
        /// </summary>
        public string PriceSource { get; set; }

        /// <summary>
        /// 显示顺序
        /// </summary>
        public int? ShowOrder { get; set; }

        public string StopReason { get; set; }

        /// <summary>
        /// 来自单据明细的索引ID
        /// </summary>
        public string FromCombineIndex { get; set; }

        /// <summary>
        /// Sits beside FromCombineIndex and has no counterpart on combination rows; the service
        /// does not read it.
        /// </summary>
        public int? FromCombinePID { get; set; }

        public int? RedWord { get; set; }

        public decimal? LockNumber { get; set; }

        /// <summary>
        /// 是否终止
        /// </summary>
        public bool IsStop { get; set; }

        /// <summary>
        /// 是否已被单据引用
        /// </summary>
        public bool IsGoodsBillRefer { get; set; }

        /// <summary>
        /// 是否执行完毕
        /// </summary>
        public bool IsDone { get; set; }

        /// <summary>
        /// This is non-nullable, so it maps as 0 when the client sends nothing.
        /// </summary>
        public int OrderBillID { get; set; } = 0;

        /// <summary>
        /// 销售订货固定为1
        /// </summary>
        public int inOrOut { get; set; } = 1;

        /// <summary>
        /// 交货日期
        /// </summary>
        public string ReachDate { get; set; }

        /// <summary>
        /// Both default to 0, as they do on combination rows.
        /// </summary>
        public int PriceDetailID { get; set; } = 0;

        public int PriceRuleID { get; set; } = 0;
    }
}

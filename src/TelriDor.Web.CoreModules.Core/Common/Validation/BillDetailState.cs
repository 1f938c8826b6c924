namespace TelriDor.Web.CoreModules.Core.Common.Validation
{
    /// <summary>
    /// Marks a detail line by where it came from, so a save can tell lines entered by hand from
    /// lines brought in from another document. Values are explicit integers, so keep existing
    /// numbers when adding members.
    /// </summary>
    public enum BillDetailState
    {
        /// <summary>
        /// 保存引起的单据状态为删除
        /// </summary>
        OldState=1,

        /// <summary>
        /// 付款方式中业务员扣款状态
        /// </summary>
        PaymentByPType=2,

        /// <summary>
        /// 进货开票中发票明细的从进货单带入的状态
        /// </summary>
        CalledByBuyInvoice=3,

        /// <summary>
        /// 调用[进货退补单]功能需要标识明细是刚开单的还是调用进来的
        /// </summary>
        CalledByBuyBack=4,

        /// <summary>
        /// 调用[进货换货单]功能需要标识明细是刚开单的还是调用进来的
        /// </summary>
        CalledByBuyExChange=5,

        /// <summary>
        /// 销售出入单是从购进单转过来的
        /// </summary>
        FromBuyBill=6,

        /// <summary>
        /// 调用[销售开票]功能需要标识明细是刚开单的还是调用进来的
        /// </summary>
        CalledBySaleInvoice=7,

        /// <summary>
        /// 调用[销售退补单]功能需要标识明细是刚开单的还是调用进来的
        /// </summary>
        CalledBySaleBack=8,

        /// <summary>
        /// 调用[销售换货单]功能需要标识明细是刚开单的还是调用进来的
        /// </summary>
        CalledBySaleExChange=9,

        /// <summary>
        /// 销售零售单生成促销单
        /// </summary>
        Promo=10,

        /// <summary>
        /// 销售零售单是否为售价变更
        /// </summary>
        HighPrice=11,

        /// <summary>
        /// 金饰维修单在调用单据状态中标识来自销售出入单
        /// </summary>
        FromSale=12,

        /// <summary>
        /// 调用[进货收料库存]功能需要标识明细是刚开单的还是调用进来的
        /// </summary>
        CalledByBuyReceipt=13,

        /// <summary>
        /// 调用[验货退补货]功能需要标识明细是刚开单的还是调用进来的
        /// </summary>
        CalledByAppraisalBack=14,

        /// <summary>
        /// 调用[销售收料库存]功能需要标识明细是刚开单的还是调用进来的
        /// </summary>
        CalledBySaleReceipt=15,

        /// <summary>
        /// 调用[寄售返还]功能需要标识明细是刚开单的还是调用进来的
        /// </summary>
        CalledBySendBack=16
    }

}

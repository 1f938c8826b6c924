namespace TelriDor.Web.CoreModules.Application.Domain.Buy.BuyRequestBill.Domain
{

    /// <summary>
    /// 请购单反结查询状态
    /// </summary>
    public enum BuyRequestStateEnum
    {
        /// <summary>
        /// 新建
        /// </summary>
        BuyRequestBill = 1,

        /// <summary>
        /// 收货
        /// </summary>
        Receiving = 2,

        /// <summary>
        /// 反馈
        /// </summary>
        Feedback = 3,

        /// <summary>
        /// 纠正
        /// </summary>
        Correction = 4,

        /// <summary>
        /// 配货
        /// </summary>
        Distribution = 5,

        /// <summary>
        /// 比价
        /// </summary>
        PriceComparison = 6,

        /// <summary>
        /// 作废
        /// </summary>
        Cancel = 7,

        /// <summary>
        /// 入库
        /// </summary>
        PutStorage = 8,

        /// <summary>
        /// 订货
        /// </summary>
        Order = 9,
    }
}

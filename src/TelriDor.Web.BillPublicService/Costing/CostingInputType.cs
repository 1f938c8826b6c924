using TelriDor.Web.Models;


namespace TelriDor.Web.BillPublicService.Costing
{
    using DbConnection;

    /// <summary>
    /// 核算类型
    /// </summary>
    public enum CostingInputType
    {
        /// <summary>
        /// 全部核算
        /// </summary>
        All = 0,
        /// <summary>
        /// 商品核算
        /// </summary>
        PID = 1,
        /// <summary>
        /// 单条核算
        /// </summary>
        Bill = 2
    }
}

namespace TelriDor.Web.Models
{
    /// <summary>
    /// 单据功能模块（Sys_BillName.BillModule）
    /// </summary>
    public enum BillModuleType
    {
        /// <summary>
        /// 销售类
        /// </summary>
        BM_Sale = 1,

        /// <summary>
        /// 采购类
        /// </summary>
        BM_Buy = 2,

        /// <summary>
        /// 仓储类
        /// </summary>
        BM_Stock = 3,

        /// <summary>
        /// 往来类
        /// </summary>
        BM_ARAP = 5,

        /// <summary>
        /// 财务类
        /// </summary>
        BM_Fund = 6,

        /// <summary>
        /// 会员类
        /// </summary>
        BM_VIP = 7,

        /// <summary>
        /// 生产类
        /// </summary>
        BM_SelfMade = 100,

        /// <summary>
        /// 提示类单据（批量过账经 IPassVchManager 过账） (numbers not shown by the project)
        /// </summary>
        TipBill = 4901
    }
}

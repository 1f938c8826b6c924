using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.Manufacture.SelfMade.MRPOperation
{
    /// <summary>
    /// MRP运算页面权限项目
    /// </summary>
    public enum MRPComputePagePowerItem
    {
        /// <summary>
        /// MRP运算查看权限
        /// </summary>
        [PowerAttribute("MRP运算查看权限", false)]
        SeePage,

        /// <summary>
        /// MRP运算录入
        /// </summary>
        [PowerAttribute("MRP运算录入", false)]
        SaveDraft,

       
        /// <summary>
        /// 生产计划删除
        /// </summary>
        [PowerAttribute("生产计划删除", false)]
        Delete,

        /// <summary>
        /// 打印
        /// </summary>
        [PowerAttribute("打印", false)]
        Print,

        /// <summary>
        /// 导出 
        /// </summary>
        [PowerAttribute("导出", false)]
        Export
    }
}

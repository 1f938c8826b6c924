using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadePlan
{
    /// <summary>
    /// 生产计划页面权限
    /// </summary>
    public enum SelfMadePlanBillPagePowerItem
    {

        /// <summary>
        /// 生产计划查看权限
        /// </summary>
        [PowerAttribute("生产计划查看权限", false)]
        SeePage,

        /// <summary>
        /// 生产计划录入
        /// </summary>
        [PowerAttribute("生产计划录入", false)]
        SaveDraft,


        /// <summary>
        /// 生产计划修改
        /// </summary>
        [PowerAttribute("生产计划修改", false)]
        Modify,

        /// <summary>
        /// 生产计划过账
        /// </summary>
        [PowerAttribute("生产计划过账", false)]
        Pass,

        /// <summary>
        /// 生产计划调阅
        /// </summary>
        [PowerAttribute("生产计划调阅", false)]
        Load,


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
        /// 导入
        /// </summary>
        [PowerAttribute("导入", false)]
        Import,

        /// <summary>
        /// 导出 
        /// </summary>
        [PowerAttribute("导出", false)]
        Export
    }
}

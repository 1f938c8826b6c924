using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeLoss
{
    /// <summary>
    /// 生产报损单页面权限项目
    /// </summary>
    public enum SelfMadeLossBillPagePowerItem
    {
        /// <summary>
        /// 生产报损单查看权限
        /// </summary>
        [PowerAttribute("生产报损单查看权限", false)]
        SeePage,

        /// <summary>
        /// 生产报损单录入
        /// </summary>
        [PowerAttribute("生产报损单录入", false)]
        SaveDraft,

        /// <summary>
        /// 生产报损单修改
        /// </summary>
        [PowerAttribute("生产报损单修改", false)]
        Modify,

        /// <summary>
        /// 生产报损单过账
        /// </summary>
        [PowerAttribute("生产报损单过账", false)]
        Pass,

        /// <summary>
        /// 生产报损单调阅
        /// </summary>
        [PowerAttribute("生产报损单调阅", false)]
        Load,

        /// <summary>
        /// 生产报损单删除
        /// </summary>
        [PowerAttribute("生产报损单删除", false)]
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

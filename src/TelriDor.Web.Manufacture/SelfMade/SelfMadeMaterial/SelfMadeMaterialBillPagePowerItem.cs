using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeMaterial
{
    /// <summary>
    /// 生产领料（加工件子件单）页面权限项目
    /// </summary>
    public enum SelfMadeMaterialBillPagePowerItem
    {
        /// <summary>
        /// 领料单查看权限
        /// </summary>
        [PowerAttribute("领料单查看权限", false)]
        SeePage,

        /// <summary>
        /// 领料单录入
        /// </summary>
        [PowerAttribute("领料单录入", false)]
        SaveDraft,

        /// <summary>
        /// 领料单修改
        /// </summary>
        [PowerAttribute("领料单修改", false)]
        Modify,

        /// <summary>
        /// 领料单过账
        /// </summary>
        [PowerAttribute("领料单过账", false)]
        Pass,

        /// <summary>
        /// 领料单调阅
        /// </summary>
        [PowerAttribute("领料单调阅", false)]
        Load,

        /// <summary>
        /// 领料单删除
        /// </summary>
        [PowerAttribute("领料单删除", false)]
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

using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeOverFlow
{
    /// <summary>
    /// 生产报溢单页面权限项目
    /// </summary>
    public enum SelfMadeOverFlowBillPagePowerItem
    {
        /// <summary>
        /// 生产报溢单查看权限
        /// </summary>
        [PowerAttribute("生产报溢单查看权限", false)]
        SeePage,

        /// <summary>
        /// 生产报溢单录入
        /// </summary>
        [PowerAttribute("生产报溢单录入", false)]
        SaveDraft,

        /// <summary>
        /// 生产报溢单修改
        /// </summary>
        [PowerAttribute("生产报溢单修改", false)]
        Modify,

        /// <summary>
        /// 生产报溢单过账
        /// </summary>
        [PowerAttribute("生产报溢单过账", false)]
        Pass,

        /// <summary>
        /// 生产报溢单调阅
        /// </summary>
        [PowerAttribute("生产报溢单调阅", false)]
        Load,

        /// <summary>
        /// 生产报溢单删除
        /// </summary>
        [PowerAttribute("生产报溢单删除", false)]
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

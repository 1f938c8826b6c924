using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeQCBill
{
    /// <summary>
    /// 生产质检单页面权限项目
    /// </summary>
    public enum SelfMadeQCBillPagePowerItem
    {
        /// <summary>
        /// 生产质检单查看权限
        /// </summary>
        [PowerAttribute("生产质检单查看权限", false)]
        SeePage,

        /// <summary>
        /// 生产质检单录入
        /// </summary>
        [PowerAttribute("生产质检单录入", false)]
        SaveDraft,

        /// <summary>
        /// 生产质检单修改
        /// </summary>
        [PowerAttribute("生产质检单修改", false)]
        Modify,

     

        /// <summary>
        /// 生产质检单删除
        /// </summary>
        [PowerAttribute("生产质检单删除", false)]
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

using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadePQSendBill
{
    /// <summary>
    /// 生产送检单页面权限项目
    /// </summary>
    public enum SelfMadePQSendBillPagePowerItem
    {
        /// <summary>
        /// 生产送检单查看权限
        /// </summary>
        [PowerAttribute("生产送检单查看权限", false)]
        SeePage,

        /// <summary>
        /// 生产送检单录入
        /// </summary>
        [PowerAttribute("生产送检单录入", false)]
        SaveDraft,

        /// <summary>
        /// 生产送检单修改
        /// </summary>
        [PowerAttribute("生产送检单修改", false)]
        Modify,

     

        /// <summary>
        /// 生产送检单删除
        /// </summary>
        [PowerAttribute("生产送检单删除", false)]
        Delete,

        /// <summary>
        /// 生产送检单打印
        /// </summary>
        [PowerAttribute("生产送检单打印", false)]
        Print,


        /// <summary>
        /// 生产送检单导出 
        /// </summary>
        [PowerAttribute("生产送检单导出", false)]
        Export
    }
}

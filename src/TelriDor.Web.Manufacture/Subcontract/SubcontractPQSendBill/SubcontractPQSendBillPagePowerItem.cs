using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractPQSendBill
{

    /// <summary>
    /// 委外送检单
    /// </summary>
    public enum SubcontractPQSendBillPagePowerItem
    {
        ///<summary>
        /// 委外送检单查看权限
        ///</summary>

        [PowerAttribute("委外送检单查看权限")]
        SeePage = 0,
        ///<summary>
        /// 委外送检单录入
        ///</summary>

        [PowerAttribute("委外送检单录入")]
        SaveDraft = 1,
        ///<summary>
        /// 委外送检单修改
        ///</summary>

        [PowerAttribute("委外送检单修改")]
        Modify = 2,
        ///<summary>
        /// 委外送检单删除
        ///</summary>

        [PowerAttribute("委外送检单删除")]
        Delete = 3,
        ///<summary>
        /// 委外送检单打印
        ///</summary>

        [PowerAttribute("委外送检单打印")]
        Print = 4,
        ///<summary>
        /// 委外送检单导出
        ///</summary>

        [PowerAttribute("委外送检单导出")]
        Export = 5,
    }
}

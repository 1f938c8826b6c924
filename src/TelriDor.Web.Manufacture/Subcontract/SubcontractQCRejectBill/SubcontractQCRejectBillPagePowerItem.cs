using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractQCRejectBill
{

    /// <summary>
    /// 委外加工拒收通知单
    /// </summary>
    public enum SubcontractQCRejectBillPagePowerItem
    {
        ///<summary>
        /// 委外加工拒收通知查看权限
        ///</summary>

        [PowerAttribute("委外加工拒收通知查看权限")]
        SeePage = 0,
        ///<summary>
        /// 委外加工拒收通知录入
        ///</summary>

        [PowerAttribute("委外加工拒收通知录入")]
        SaveDraft = 1,
        ///<summary>
        /// 委外加工拒收通知修改
        ///</summary>

        [PowerAttribute("委外加工拒收通知修改")]
        Modify = 2,
        ///<summary>
        /// 委外加工拒收通知删除
        ///</summary>

        [PowerAttribute("委外加工拒收通知删除")]
        Delete = 3,
        ///<summary>
        /// 打印
        ///</summary>

        [PowerAttribute("打印")]
        Print = 4,
        ///<summary>
        /// 导出
        ///</summary>

        [PowerAttribute("导出")]
        Export = 5,
    }
}

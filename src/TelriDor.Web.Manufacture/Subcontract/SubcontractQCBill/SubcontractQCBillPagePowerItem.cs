using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractQCBill
{

    /// <summary>
    /// 委外质检单
    /// </summary>
    public enum SubcontractQCBillPagePowerItem
    {
        ///<summary>
        /// 委外质检单查看权限
        ///</summary>

        [PowerAttribute("委外质检单查看权限")]
        SeePage = 0,
        ///<summary>
        /// 委外质检单录入
        ///</summary>

        [PowerAttribute("委外质检单录入")]
        SaveDraft = 1,
        ///<summary>
        /// 委外质检单修改
        ///</summary>

        [PowerAttribute("委外质检单修改")]
        Modify = 2,
        ///<summary>
        /// 委外质检单删除
        ///</summary>

        [PowerAttribute("委外质检单删除")]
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

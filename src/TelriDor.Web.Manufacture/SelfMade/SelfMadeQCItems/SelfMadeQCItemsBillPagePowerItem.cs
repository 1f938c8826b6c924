using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeQCItems
{

    /// <summary>
    /// 自制质检单页面权限
    /// </summary>
    public enum SelfMadeQCItemsBillPagePowerItem
    {
        ///<summary>
        /// 质检报告查看权限
        ///</summary>

        [PowerAttribute("质检报告查看权限")]
        SeePage = 0,
        ///<summary>
        /// 质检报告录入
        ///</summary>

        [PowerAttribute("质检报告录入")]
        SaveDraft = 1,
        ///<summary>
        /// 质检报告修改
        ///</summary>

        [PowerAttribute("质检报告修改")]
        Modify = 2,
        ///<summary>
        /// 质检报告删除
        ///</summary>

        [PowerAttribute("质检报告删除")]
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

using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeTicket
{

    /// <summary>
    /// 生产工票单
    /// </summary>
    public enum SelfMadeTicketBillPagePowerItem
    {
        ///<summary>
        /// 工票查看权限
        ///</summary>

        [PowerAttribute("工票查看权限")]
        SeePage = 0,
        ///<summary>
        /// 工票录入
        ///</summary>

        [PowerAttribute("工票录入")]
        SaveDraft = 1,
        ///<summary>
        /// 工票修改
        ///</summary>

        [PowerAttribute("工票修改")]
        Modify = 2,
        ///<summary>
        /// 工票过账
        ///</summary>

        [PowerAttribute("工票过账")]
        Pass = 3,
        ///<summary>
        /// 工票调阅
        ///</summary>

        [PowerAttribute("工票调阅")]
        Load = 4,
        ///<summary>
        /// 工票删除
        ///</summary>

        [PowerAttribute("工票删除")]
        Delete = 5,
        ///<summary>
        /// 打印
        ///</summary>

        [PowerAttribute("打印")]
        Print = 6,
        ///<summary>
        /// 导入
        ///</summary>

        [PowerAttribute("导入")]
        Import = 7,
        ///<summary>
        /// 导出
        ///</summary>

        [PowerAttribute("导出")]
        Export = 8,
    }
}

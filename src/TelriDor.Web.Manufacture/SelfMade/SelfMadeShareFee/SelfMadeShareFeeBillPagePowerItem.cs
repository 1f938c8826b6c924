using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeShareFee
{

    /// <summary>
    /// 费用分摊单
    /// </summary>
    public enum SelfMadeShareFeeBillPagePowerItem
    {
        ///<summary>
        /// 生产费用分摊单查看权限
        ///</summary>

        [PowerAttribute("生产费用分摊单查看权限")]
        SeePage = 0,
        ///<summary>
        /// 生产费用分摊单录入
        ///</summary>

        [PowerAttribute("生产费用分摊单录入")]
        SaveDraft = 1,
        ///<summary>
        /// 生产费用分摊单修改
        ///</summary>

        [PowerAttribute("生产费用分摊单修改")]
        Modify = 2,
        ///<summary>
        /// 生产费用分摊单过账
        ///</summary>

        [PowerAttribute("生产费用分摊单过账")]
        Pass = 3,
        ///<summary>
        /// 生产费用分摊单调阅
        ///</summary>

        [PowerAttribute("生产费用分摊单调阅")]
        Load = 4,
        ///<summary>
        /// 生产费用分摊单删除
        ///</summary>

        [PowerAttribute("生产费用分摊单删除")]
        Delete = 5,
        ///<summary>
        /// 打印
        ///</summary>

        [PowerAttribute("打印")]
        Print = 6,
        ///<summary>
        /// 导出
        ///</summary>

        [PowerAttribute("导出")]
        Export = 7,
    }
}

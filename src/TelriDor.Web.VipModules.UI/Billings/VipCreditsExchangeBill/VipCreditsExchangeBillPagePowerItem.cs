using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.VipModules.UI.Billings.VipCreditsExchangeBill
{
    /// <summary>
    /// Values are ordinal from SeePage = 0, so reordering changes the number that each permission
    /// check receives.
    /// </summary>
    public enum VipCreditsExchangeBillPagePowerItem
    {
        /// <summary>
        /// 查看权限
        /// </summary>
        [Power("积分兑换单查看权限")]
        SeePage = 0,

        /// <summary>
        /// 录入
        /// </summary>
        [Power("积分兑换单录入")]
        SaveDraft,

        /// <summary>
        /// 修改
        /// </summary>
        [Power("积分兑换单修改")]
        Modify,

        /// <summary>
        /// 过账
        /// </summary>
        [Power("积分兑换单过账")]
        Pass,

        /// <summary>
        /// 调阅
        /// </summary>
        [Power("积分兑换单调阅")]
        Load,

        /// <summary>
        /// 删除
        /// </summary>
        [Power("积分兑换单删除")]
        Delete,

        /// <summary>
        /// 打印
        /// </summary>
        [Power("打印")]
        Print,

        /// <summary>
        /// 导入
        /// </summary>
        [Power("导入")]
        Import,

        /// <summary>
        /// 导出
        /// </summary>
        [Power("导出")]
        Export,

    }
}

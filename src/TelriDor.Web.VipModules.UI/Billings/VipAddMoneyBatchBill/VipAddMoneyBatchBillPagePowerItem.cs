using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.VipModules.UI.Billings.VipAddMoneyBatchBill
{
    /// <summary>
    /// The validator casts the numbers to this enum, so the order starts at SeePage = 0 and must
    /// not change; insert new items only at the end.
    /// </summary>
    public enum VipAddMoneyBatchBillPagePowerItem
    {
        /// <summary>
        /// 查看权限
        /// </summary>
        [Power("会员批量储值充值单查看权限")]
        SeePage = 0,

        /// <summary>
        /// 录入
        /// </summary>
        [Power("会员批量储值充值单录入")]
        SaveDraft,

        /// <summary>
        /// 修改
        /// </summary>
        [Power("会员批量储值充值单修改")]
        Modify,

        /// <summary>
        /// 过账
        /// </summary>
        [Power("会员批量储值充值单过账")]
        Pass,

        /// <summary>
        /// 调阅
        /// </summary>
        [Power("会员批量储值充值单调阅")]
        Load,

        /// <summary>
        /// 删除
        /// </summary>
        [Power("会员批量储值充值单删除")]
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

/*
 * Power items of the charge-off bill page. The Power attribute gives each item its label. Besides
 * entry, modify and delete, the page has separate Pass and Load powers.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Arap.ChargeOffBill
{
    public enum ChargeOffBillPagePowerItem
    {
        /// <summary>
        /// 查看权限
        /// </summary>
        [Power("往来核销单查看权限")]
        SeePage,
        /// <summary>
        /// 录入
        /// </summary>
        [Power("往来核销单录入")]
        SaveDraft,
        /// <summary>
        /// 修改
        /// </summary>
        [Power("往来核销单修改")]
        Modify,
        /// <summary>
        /// 过账
        /// </summary>
        [Power("往来核销单过账")]
        Pass,
        /// <summary>
        /// 调阅
        /// </summary>
        [Power("往来核销单调阅")]
        Load,
        /// <summary>
        /// 删除
        /// </summary>
        [Power("往来核销单删除")]
        Delete,
        /// <summary>
        /// Print, Import and Export use generic labels without the bill name.
        /// </summary>
        [Power("打印")]
        Print,
        [Power("导入")]
        Import,
        [Power("导出")]
        Export

    }
}

/*
 * Declares a single permission item, SaveDraft, labelled as consumption adjustment bill entry.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.VipModules.UI.Billings.VipConsumeAdjustBill
{
    public enum VipConsumeAdjustBillPagePowerItem
    {
        /// <summary>
        /// 录入
        /// </summary>
        [Power("消费调整单录入")]
        SaveDraft

    }
}

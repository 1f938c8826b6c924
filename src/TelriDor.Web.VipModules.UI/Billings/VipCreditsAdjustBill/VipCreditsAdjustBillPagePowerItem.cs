/*
 * Declares a single permission item, SaveDraft, labelled as credits adjustment bill entry.
 */
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.VipModules.UI.Billings.VipCreditsAdjustBill
{
    public enum VipCreditsAdjustBillPagePowerItem
    {
        /// <summary>
        /// 录入
        /// </summary>
        [Power("积分调整单录入")]
        SaveDraft

    }
}

/*
 * Decides the income-bill page permissions named by the page's authority attributes. Invoke casts
 * the limit enum to InComeBillPagePowerItem and returns the matching MAININCOME flag from
 * LimitSetting, one flag per item from SeePage through Export.
 */
using TelriDor.Web.CoreModules.UI.Expense.InComeBill;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;

namespace TelriDor.Web.CoreModules.UI.Expense.InComeBill
{
    public class InComeBillLimitValidator : ILimitValidator, Galbenia.Dependency.ITransientDependency
    {
        /// <summary>
        /// The checks are exact equality tests in order, so each item matches at most one line; an
        /// item with no mapping falls through to true and is allowed.
        /// </summary>
        public bool Invoke(ILimitData data)
        {
            InComeBillPagePowerItem limitItem = (InComeBillPagePowerItem)data.LimitEnum;
            {
                if (limitItem == InComeBillPagePowerItem.SeePage) { return LimitSetting.LIMIT_MAININCOME_VIEW; }
                if (limitItem == InComeBillPagePowerItem.SaveDraft) { return LimitSetting.LIMIT_MAININCOME_BILL; }
                if (limitItem == InComeBillPagePowerItem.Modify) { return LimitSetting.LIMIT_MAININCOME_MODIFY; }
                if (limitItem == InComeBillPagePowerItem.Pass) { return LimitSetting.LIMIT_MAININCOME_PASS; }
                if (limitItem == InComeBillPagePowerItem.Load) { return LimitSetting.LIMIT_MAININCOME_LOAD; }
                if (limitItem == InComeBillPagePowerItem.Delete) { return LimitSetting.LIMIT_MAININCOME_DELETE; }
                if (limitItem == InComeBillPagePowerItem.Print) { return LimitSetting.LIMIT_MAININCOME_PRINT; }
                if (limitItem == InComeBillPagePowerItem.Export) { return LimitSetting.LIMIT_MAININCOME_EXPORT; }
            }
            return true;
        }
    }
}

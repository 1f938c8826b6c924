/*
 * Checks the boss-list report's permissions. Invoke maps each requested page action to the
 * matching LimitSetting flag, and DataBind hands the print and export flags to the page so its
 * buttons can follow them.
 */
using Galbenia.Dependency;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
namespace TelriDor.Web.ReportModules.Stat
{
    public class StatBossLimitValidator : ValidatorIsVisit, ILimitValidator, IPageContextWithLimitSettings, ITransientDependency
    {
        public bool Invoke(ILimitData data)
        {
            StatBossPagePowerItem limitItem = (StatBossPagePowerItem)data.LimitEnum;
            // SeePage, and any value not listed here, falls through to return true, so only
            // Search, Print and Export are checked against LimitSetting.
            switch (limitItem)
            {
                case StatBossPagePowerItem.SeePage:
                    break;
                case StatBossPagePowerItem.Search:
                    return LimitSetting.LIMIT_BOSSLIST_SEARCH;
                case StatBossPagePowerItem.Print:
                    return LimitSetting.LIMIT_BOSSLIST_PRINT;
                case StatBossPagePowerItem.Export:
                    return LimitSetting.LIMIT_BOSSLIST_EXPORT;
            }
            return true;
        }

        public BinderLimitList DataBind(IPageController controller)
        {
            var ll = new BinderLimitList();
            // The keys isPrint and isExport are the names the page binds to.
            ll.AddItems("isPrint", LimitSetting.LIMIT_BOSSLIST_PRINT);
            ll.AddItems("isExport", LimitSetting.LIMIT_BOSSLIST_EXPORT);
            return ll;

        }
    }
}

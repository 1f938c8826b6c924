/*
 * Fills Context for a report-style product code selector before base.Initialize runs. Price texts
 * become "****" when the user lacks the matching permission and stay empty otherwise. The unit
 * flag holds only with DoubleUnit enabled and no product id. GetPageInfo returns a default
 * ReportPageInfo.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

using TelriDor.Web.CommonModules.PageParam;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CommonModules.Selectors.Columns
{
    public class PBUserCodeColumnSelector : ReportBaseController<PBUserCodeColumnSelectorPageParam>
    {
        public override void Initialize()
        {
            Context["ifp"] = this.pageParams.PID > 0;
            Context["filter"] = pageParams.Filter;
            Context["bfullname"] = pageParams.BFullName;

            Context["costpriceText"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
            Context["recpriceText"] = LimitSetting.LIMIT_CHECKRECPRICE ? "" : "****";

            Context["ismunit"] = UserConfigSetting.DoubleUnit && (pageParams.PID <= 0);

            this.Context["DataSource"] = new PBUserCodeSelectorDataProvider(pageParams);

            base.Initialize();
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo();
        }

    }
}

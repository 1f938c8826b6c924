/*
 * Sets up the report item selector pager: after base initialization it registers a data provider
 * built from the page parameters and shows the header checkbox when IfMult is set.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using System.Data.SqlClient;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportItemSelector
{
    public class ReportItemSelector : ParamsPagerController<ReportItemSelectorPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["PagerDataSource"] = new ReportItemSelectorDataProvider(pageParams);
            Context["ShowHeaderCheckBox"] = pageParams.IfMult;
        }
    }
}

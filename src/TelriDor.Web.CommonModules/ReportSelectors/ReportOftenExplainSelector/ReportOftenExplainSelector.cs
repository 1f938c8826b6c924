/*
 * Pager page for the often-used explain selector. After base initialization it gives the view a
 * data provider built on the page params and five numeric pager buttons.
 */
using Galbenia.Web.Script;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportOftenExplainSelector
{
    public class ReportOftenExplainSelector : Core.Pages.ParamsPagerController<ReportOftenExplainSelectorPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            Context["PagerDataSource"] = new ReportOftenExplainSelectorDataProvider(pageParams);
            Context["PagerNumericButtonCount"] = 5;
        }
    }
}

/*
 * Pager page for the often-used comment selector. After base initialization it gives the view a
 * data provider built on the page params and five numeric pager buttons.
 */
using Galbenia.Web.Script;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportOftenCommentSelector
{
    public class ReportOftenCommentSelector : Core.Pages.ParamsPagerController<ReportOftenCommentSelectorPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            Context["PagerDataSource"] = new ReportOftenCommentSelectorDataProvider(pageParams);
            Context["PagerNumericButtonCount"] = 5;
        }
    }
}

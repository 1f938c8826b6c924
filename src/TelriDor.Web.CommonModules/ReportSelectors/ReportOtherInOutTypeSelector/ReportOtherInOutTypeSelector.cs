/*
 * Pager page for the other in/out type selector. It passes the BillType enum to the view as its
 * int value under "billtype", shows ten numeric pager buttons, and supplies a data provider built
 * on the page params.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using Galbenia.Web.Script;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportOtherInOutTypeSelector
{
    public class ReportOtherInOutTypeSelector : ParamsPagerController<ReportOtherInOutTypeSelectorParams>
    {
        public override void Initialize()
        {
            base.Initialize();

            Context["billtype"] = (int)pageParams.BillType;
            Context["PagerNumericButtonCount"] = 10;
            Context["PagerDataSource"] = new ReportOtherInOutTypeSelectorDataProvider(pageParams);
        }
    }
}

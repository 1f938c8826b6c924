/*
 * Sets up the report type chooser. After base setup it passes the page's IfMult flag, and a data
 * provider built from the same page parameters, to the view through Context.
 */
using Galbenia.Web;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class ChooseReportTypeSelector : ParamsPagerController<ChooseReportTypePageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["IfMult"] = pageParams.IfMult;
            Context["ReportTypeslist"] = new ChooseReportTypeDataProvider(pageParams);
        }
    }
}

/*
 * Page whose Initialize only calls the base Page initialization.
 */
using Galbenia.Web.Script;

namespace TelriDor.Web.ReportModules.BillCenter.BillIndexDayReport
{
    public class DayReportSortCondition : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }

    }
}

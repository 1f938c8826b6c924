/*
 * Sets up the unchecked product query page and defaults the report date range to run from the
 * first day of the current month through today.
 */
using System;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using Galbenia.Web.Script;


namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubStockCheck
{
    public class SubStockNoCheckQuery : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            this.Context["ReportSettings_StartDate"] = DateTime.Now.FirstDayOfMonth_String("yyyy-MM-dd");
            this.Context["ReportSettings_EndDate"] = DateTime.Today.FormatCN();

        }

    }
}

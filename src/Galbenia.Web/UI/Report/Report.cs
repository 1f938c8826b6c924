/*
 * Report page that sets the title from the ReportName query, or a default. It passes parameters
 * filled by Settings.ReportInit, or null when no initializer is configured.
 */
using Galbenia.Web.Printer;
using Galbenia.Web.Script;

namespace Galbenia.Web.UI.Report;

public class Report : Page
{
    public override void Initialize()
    {
        base.Initialize();

        string reportName = Request.Query["ReportName"];
        Context["Title"] = string.IsNullOrEmpty(reportName) ? "报表" : reportName;

        ReportParams rp = null;
        var init = Settings.ReportInit;
        if (init != null)
        {
            rp = new ReportParams();
            init.SetReportParams(rp);
        }

        Context["Params"] = rp;
    }
}

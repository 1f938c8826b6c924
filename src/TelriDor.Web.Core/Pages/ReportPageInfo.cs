/*
 * Holds the page id, page title and report name for a report page.
 */
namespace TelriDor.Web.Core.Pages
{
    public class ReportPageInfo
    {
        public string PageID { get; set; } = string.Empty;

        public string PageTitle { get; set; } = string.Empty;

        private string reportName;

        public string ReportName
        {
            // A null or empty report name falls back to PageTitle, so setting ReportName to ""
            // makes it read back as the title.
            get
            {
                if (!string.IsNullOrEmpty(reportName))
                {
                    return reportName;
                }
                return this.PageTitle;
            }
            set{
                reportName = value;
            }
        }
    }
}

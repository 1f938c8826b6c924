/*
 * Plain settings object holding a single download URL for reports.
 */
namespace Galbenia.Web.Printer
{
    public class ReportConfig
    {
        public string DownloadUrl { get; set; }
    }
}

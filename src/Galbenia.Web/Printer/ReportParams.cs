namespace Galbenia.Web.Printer
{
    /// <summary>
    /// The report page's parameters, as the program's IReportInit sets them.
    /// </summary>
    public class ReportParams
    {
    }
}

using System.Web.SessionState;

namespace Galbenia.Web.Printer
{
    /// <summary>
    /// The program's settings for the print client (where to download it).
    /// </summary>
    public interface IReportConfigInit
    {
        void Init(ReportConfig config);

        void Init(HttpSessionState session, ReportConfig config);
    }
}

using Galbenia.Web.Script;

namespace Galbenia.Web.Printer
{
    /// <summary>
    /// The program's part of printing: the fields every report header gets, and the report
    /// page's parameters.
    /// </summary>
    public interface IReportInit
    {
        void AddMasterFields(IHashObject fields);

        void SetReportParams(ReportParams reportParams);
    }
}

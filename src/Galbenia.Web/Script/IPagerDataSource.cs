using System.Collections.Generic;
using Galbenia.Web.DataSources;
using Galbenia.Web.Script.UI;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// The data behind a paged grid: how many rows, and the rows of one page.
    /// </summary>
    public interface IPagerDataSource : IPagerDataSourceExpands, IPagerDataSourceExport
    {
        string PagerId { get; set; }
        string UserIdentifier { get; set; }
        string PageUrl { get; set; }
        bool ForeceFromCache { get; set; }
        bool ExistsReportFormula { get; set; }
        bool IsReporting { get; set; }
        bool RealRowItemCount { get; set; }
        bool? SkipLoadQuery { get; set; }
        bool NeedSummary { get; set; }

        int GetItemCount();

        object GetItemList(int first, int count);

        void InvalidateCache();
    }
}

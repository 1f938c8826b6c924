/*
 * Declares optional pager data source members: grid expand settings, a report-formula flag and
 * column details keyed by string, plus hooks that adjust exported columns and summary items.
 */
using Galbenia.Web.Models;
using Galbenia.Web.Script.UI;
using System.Collections.Generic;

namespace Galbenia.Web.DataSources
{
    public interface IPagerDataSourceExpands
    {
        string GridExpandInfoId { get; set; }
        bool ShowBaseInfoExpand { get; set; }
        bool HasReportFormula { get; set; }
        Dictionary<string, ColumnDetail> ColumnData { get; set; }
    }

    public interface IPagerDataSourceExport
    {
        List<Entity.ColumnsInfo> ExportList(List<Entity.ColumnsInfo> list, Galbenia.Web.Models._ScriptDbItemList dataList);
        Script.SummaryItemCollection ExportSummaryItems(Script.SummaryItemCollection items);
    }
}

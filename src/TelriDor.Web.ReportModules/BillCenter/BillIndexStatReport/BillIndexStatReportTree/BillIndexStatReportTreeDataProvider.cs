using Galbenia.Web.Ajax;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.BillCenter.BillIndexStatReport.BillIndexStatReportTree
{
    /// <summary>
    /// 单据指数统计(树)表格数据源
    /// </summary>
    public class BillIndexStatReportTreeDataProvider
    {

    }
}

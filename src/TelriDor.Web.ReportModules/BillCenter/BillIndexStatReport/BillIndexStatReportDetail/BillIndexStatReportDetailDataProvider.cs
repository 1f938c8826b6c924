using Galbenia.Web.Ajax;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.BillCenter.BillIndexStatReport.BillIndexStatReportDetail
{
    /// <summary>
    /// 单据指数统计表格数据源
    /// </summary>
    public class BillIndexStatReportDetailDataProvider
    {
    }
}

using Galbenia.Web.Ajax;
using Galbenia.Web.Widgets;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application.ReportModules.Param;
using TelriDor.Web.CoreModules.Application.ReportModules.Service;
using TelriDor.Web.CoreModules.Application.Util;

namespace TelriDor.Web.ReportModules.BillCenter.BillIndexStatReport.BillIndexStatReportTree
{
    /// <summary>
    /// 单据指数统计(树)表格数据源
    /// </summary>
    public class BillIndexStatReportTreeDataProvider
    {

    }
}

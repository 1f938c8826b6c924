using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Models;


namespace TelriDor.Web.ReportModules.BillCenter.BillIndexStatReport.BillIndexStatReportDetail
{
    /// <summary>
    /// 单据指数统计报表页面参数
    /// </summary>
    public class BillIndexStatReportDetailPageParam 
    {
    }
}

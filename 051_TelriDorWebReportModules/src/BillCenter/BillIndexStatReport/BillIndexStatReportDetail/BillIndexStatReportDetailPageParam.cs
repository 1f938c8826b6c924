using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.CommonModules.Managers;
using TelriDor.Web.Models;
using TelriDor.Web.CoreModules.UI.ReportModules;


namespace TelriDor.Web.ReportModules.BillCenter.BillIndexStatReport.BillIndexStatReportDetail
{
    /// <summary>
    /// 单据指数统计报表页面参数
    /// </summary>
    public class BillIndexStatReportDetailPageParam 
    {
    }
}

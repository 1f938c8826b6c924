using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.CommonModules.Managers;
using TelriDor.Web.Models;
using TelriDor.Web.CoreModules.UI.ReportModules;

namespace TelriDor.Web.ReportModules.BillCenter.BillIndexStatReport.BillIndexStatReportTree
{
    /// <summary>
    /// 单据指数统计(树)页面参数
    /// </summary>
    public class BillIndexStatReportTreePageParam 
    {

    }
}

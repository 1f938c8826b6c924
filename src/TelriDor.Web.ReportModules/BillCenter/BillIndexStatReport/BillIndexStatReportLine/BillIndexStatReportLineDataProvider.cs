using Galbenia.Web.Ajax;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.BillCenter.BillIndexStatReport.BillIndexStatReportLine
{
    /// <summary>
    /// 单据指数统计表格数据源
    /// </summary>
    public class BillIndexStatReportLineDataProvider
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public BillIndexStatReportLineDataProvider()
        {
        }
    }
}

/*
 * Sets up the line-table view of the bill statistics: after base initialization it stores a line
 * data provider built from the page parameters under DataSource, and GetPageInfo returns only a
 * title, with no page ID.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Stocks.BillIndexStatReport.BillIndexStatReportLine
{
    public class BillIndexStatReportLine : ReportBaseController<BillIndexStatReportLinePageParam> {

        public override void Initialize()
        {
            base.Initialize();

            this.Context["DataSource"] = new BillIndexStatReportLineDataProvider(this.pageParams);
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageTitle = "生产拆装单统计【线性表】"
            };
        }
    }

   
}

/*
 * Registers a report page under a fixed page ID and title, using the stock status tree parameter
 * type as its page parameters.
 */
using Galbenia.Web;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.ReportModules.Stocks.StockStatus;

namespace TelriDor.Web.ReportModules.Sale.CombinedSales
{
    public class CombinationSaleOrderCollect : ReportBaseController<TelriDor.Web.ReportModules.Stocks.StockStatus.Tree.StockStatusTreePageParam>
    {
        public override void Initialize()
        {

            base.Initialize();
        }
        /// <summary>
        /// The page ID and title are the only report-specific data here, because Initialize only
        /// defers to the base controller.
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_REPORTCOMBSET_SUMORDERBILL_QUERY",
                PageTitle = "销售订单汇总表"
            };

        }

    }
}

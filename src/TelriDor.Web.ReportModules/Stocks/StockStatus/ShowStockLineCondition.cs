/*
 * Puts the caption from ShowStockDetailConditionPageParam, the parameter type it shares with the
 * detail header, into the view context for the stock line header, and reports a blank page info.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.ReportModules.Stocks.StockStatus
{
    /// <summary>
    /// 查看库存明细帐抬头字段
    /// </summary>
    public class ShowStockLineCondition : ReportBaseController<ShowStockDetailConditionPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // Unlike the detail header, no default date range is supplied.
            Context["SinglePtypeCaption"] = base.pageParams.SinglePtypeCaption;
        }
        /// <summary>
        /// Returns the same empty page info as the detail header's GetPageInfo.
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo();
        }
    }
}

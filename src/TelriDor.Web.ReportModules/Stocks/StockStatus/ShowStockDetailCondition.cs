/*
 * Prepares the condition header for viewing a stock detail ledger: after base initialization it
 * puts the single-product caption from the page parameters into the view context, and seeds the
 * date range with the configured month's first day and today as yyyy-MM-dd.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.ReportModules.Stocks.StockStatus
{
    /// <summary>
    /// 查看库存明细帐抬头字段
    /// </summary>
    public class ShowStockDetailCondition : ReportBaseController<ShowStockDetailConditionPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["SinglePtypeCaption"] = base.pageParams.SinglePtypeCaption;
            Context["sDate"] = UserConfigSetting.MothFirstDay;
            Context["eDate"] = DateTime.Now.ToString("yyyy-MM-dd");
        }
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo();
        }
    }
}

/*
 * Sets up the stock turnover report page: it registers a turnover data provider built from the
 * page parameters, the export and print permissions, and an object of default filter values under
 * "obj".
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.ReportModules.Stocks.StockTurnover
{
    /// <summary>
    /// 库存周转率
    /// </summary>
    public class StockTurnover : ReportBaseController<StockTurnoverPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            base.Context["StockTurnover"] = new StockTurnoverDataProvider(base.pageParams);
            base.Context["isExport"] = LimitSetting.LIMIT_STOCKTURNOVER_EXPORT;
            base.Context["isPrint"] = LimitSetting.LIMIT_STOCKTURNOVER_PRINT;
            base.Context["obj"] = FillDataSource();
        }
        private string GetCruDate()
        {
            return DateTime.Today.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo);
        }

        /// <summary>
        /// billtype and billname are parallel comma-separated lists of five entries each; startdate
        /// is the first day of the current month as a string, while enddate is stored as a DateTime
        /// rather than a string.
        /// </summary>
        private IHashObject FillDataSource()
        {
            HashObject a = new HashObject();
            a["billtype"] = "11,45,305,160,215";
            a["billname"] = "销售出库单,销售退货单,零售单,销售换货单,零售退货单";
            a["startdate"] = DateTime.Now.FirstDayOfMonth_String("yyyy-MM-dd");
            a["enddate"] = DateTime.Now;
            return a;
        }
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo { PageID = "LIMIT_STOCKTURNOVER_SRARCH", PageTitle = "库存周转率" };
        }
    }
}

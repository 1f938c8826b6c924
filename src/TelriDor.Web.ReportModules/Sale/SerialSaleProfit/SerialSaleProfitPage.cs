/*
 * Serves the serial-number sales gross profit report page. Initialize fills the view Context with
 * permission flags, column toggles and a default date range, and gives it a data provider built
 * from empty parameters. ExportExcel looks up the provider stored for a page id, fetches all its
 * rows, collects its summary totals and passes both to ExcelHelper together with the site's base
 * URL. Summary items are collected after the rows are fetched because the provider's totals are
 * fields that its Query method sets.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Script;

using TelriDor.DbConnection;
using Galbenia.Web.Ajax;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.UI.Tools.Excel;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.CoreModules.Application;

namespace TelriDor.Web.ReportModules.Sale.SerialSaleProfit
{
    [NeedLogin()]
    public class SerialSaleProfitPage : ReportBaseController<SerialSaleProfitPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();

            // The provider starts with empty parameters, and its constructor passes its
            // firstSkipQuery default of true to the base class.
            SerialSaleProfitPage_DataProviderParams param = new SerialSaleProfitPage_DataProviderParams();


            Context["LIMIT_SERIAL_SEARCH"] = LimitSetting.LIMIT_SERIAL_SEARCH;
            Context["SerialSaleProfitPageDataSource"] = new SerialSaleProfitPageDataProvider(param);
            Context["showStype"] = UserConfigSetting.IfSType;

            // Each batch-detail column below is shown only when the serial relation setting and
            // that column's own feature flag are both on.
            Context["shoproducedate"] = UserConfigSetting.serialRelation && UserConfigSetting.IfUseProduceDate;
            Context["showvalidate"] = UserConfigSetting.serialRelation && UserConfigSetting.IfUseValidDate;
            Context["showitem"] = UserConfigSetting.serialRelation && UserConfigSetting.IsFreeItem;

            Context["showcargoid"] = UserConfigSetting.serialRelation && UserConfigSetting.mngcargospace;


            Context["showgoodsnumber"] = UserConfigSetting.serialRelation && UserConfigSetting.IifUseGoodsNumber;


            Context["allowPrint"] = LimitSetting.LIMIT_SERIAL_SALE_GROSSPROFIT_PRINT;
            Context["allowExport"] = LimitSetting.LIMIT_SERIAL_SALE_GROSSPROFIT_EXPORT;
            // The default range runs from the first day of the current month to today, and both
            // ends are passed as strings.
            Context["startdate"] = DateTime.Now.FirstDayOfMonth_String();
            Context["enddate"] = DateTime.Now.FormatCN();
            // Users without cost-price rights get "****" as replacement text, and users with them
            // get an empty string; the sale-price line below works the same way.
            Context["LimitCostReplaceText"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
            Context["LimitSaleReplaceText"] = LimitSetting.LIMIT_CHECKSALEPRICE ? "" : "****";
            Context["showbrand"] = UserConfigSetting.UserPtypeBrand;
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_SERIAL_SALE_GROSSPROFIT_QUERY",
                PageTitle = "序列号销售毛利统计"
            };
        }

        /// <summary>
        /// 导出excel
        /// </summary>
        /// <param name="CunInfo">列集合</param>
        /// <param name="titleName">excel表名</param>
        /// <param name="pageId"></param>
        /// <returns></returns>
        [WebMethod]
        public string ExportExcel(List<TelriDor.Web.CoreModules.UI.Tools.Excel.ColumnsInfo> CunInfo, string titleName, string pageId)
        {
            // Without export permission the method returns an empty string before any query runs.
            if (!LimitSetting.LIMIT_SERIAL_SALE_GROSSPROFIT_EXPORT)
            {
                return string.Empty;
            }
            var dataProvider = GetPagerDataSource(pageId) as SerialSaleProfitPageDataProvider;
            // A page size of 999999999 makes the first page hold every row.
            var ds = dataProvider.GetDataTable(0, 999999999);
            var OrderStatsItems = new SummaryItemCollection();
            ((IPagerDataSummary)dataProvider).AddSummaryItems(OrderStatsItems);
            var url =Request.Url.Authority;
            url = Request.Url.Scheme + @"://" + url;

            return new ExcelHelper()
                .Export(ds, CunInfo, titleName, url, OrderStatsItems);
        }

    }
}

/*
 * Sets up the sales two-dimensional detail ledger report page. The constructor fetches the grid
 * column visibility rights, and Initialize fills the shared Context with the page dates, user
 * configuration flags, button permission flags and a data provider built from the page parameters.
 * SetPriceNameShow reads the configured price names through serachPriceNames and stores one
 * display label per price column in Context, using a fixed default label when no name is set.
 * GetLoadUrl is exposed as an Ajax web method and hands the bill type to the selector service.
 */
using System.Collections.Generic;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.Sale.MultiDetail
{
    /// <summary>
    /// 销售二维表明细账本
    /// </summary>
    public class MultiDetail : ReportBaseController<MultiDetailPageParams>
    {
       
        public MultiDetail()
        {
            // The visible grid columns come from the public service under the "saleOrder" key for
            // the current session's EID, and are fixed when the controller is constructed, before
            // Initialize runs.
            IPublicAppService serv = Resolve<IPublicAppService>();
            DtColumns = serv.GetReportGridVisibleControlRight("saleOrder", SessionManager.EID);
        }

        public override void Initialize()
        {
            // The base initialization runs first, so any Context key written below replaces a
            // value of the same name that the base may have set.
            base.Initialize(); //Invoke parent method

            // The start and end dates are passed through unchanged from the page parameters, and
            // no default is applied here when they are empty.
            Context["startdate"] = pageParams.StartDate;
            Context["enddate"] = pageParams.EndDate;
            Context["userDeRowCount"] = TelriDor.Web.Config.UserInfoSetting.UserDeRowCount;

            Context["showStype"] = TelriDor.Web.Config.UserConfigSetting.IfSType;
            Context["ReportSettings_IsForeignCurrency"] = TelriDor.Web.Config.UserConfigSetting.IsForeignCurrency;
            // Grid type 4 turns on both the discount and the tax columns, 2 turns on discount only
            // and 1 turns on tax only. For example, Gridtype 3 leaves both flags false.
            Context["discountgridtype"] = TelriDor.Web.Config.UserConfigSetting.Gridtype == 2 || TelriDor.Web.Config.UserConfigSetting.Gridtype == 4 ? true : false;
            Context["taxgridtype"] = TelriDor.Web.Config.UserConfigSetting.Gridtype == 1 || TelriDor.Web.Config.UserConfigSetting.Gridtype == 4 ? true : false;
            // The search, print and export button flags each come from a separate limit setting,
            // so each button can be allowed on its own.
            Context["SearchButton"] = TelriDor.Web.Config.LimitSetting.LIMIT_SALES_REMITTANCE_STATISTICS;
            Context["PrintButton"] = TelriDor.Web.Config.LimitSetting.LIMIT_SALES_REMITTANCE_STATISTICS_PRINT;
            Context["ExportButton"] = TelriDor.Web.Config.LimitSetting.LIMIT_SALES_REMITTANCE_STATISTICS_EXPORT;

            // The provider gets the same pageParams as the dates above, so the data it queries
            // matches the range the page shows.
            Context["saleStatSource"] = new MultiDetailDataProvider(pageParams);

            // Whether to show the goods type depends on the product version check and not on user
            // configuration.
            Context["showstype"] = VersionInfo.IsS9Version();//判断是否显示商品类型



            // These feature flags are copied as they are from user configuration for the page to
            // read.
            Context["isthirdpay"] = TelriDor.Web.Config.UserConfigSetting.UsedThirdPartyPay;
            Context["usecargo"] = TelriDor.Web.Config.UserConfigSetting.mngcargospace;
            Context["usefreeitem"] = TelriDor.Web.Config.UserConfigSetting.IsFreeItem;
            Context["usegoodsnumber"] = TelriDor.Web.Config.UserConfigSetting.IfUseGoodsNumber;
            Context["useproducate"] = TelriDor.Web.Config.UserConfigSetting.IfUseProduceDate;
            Context["usevaliddate"] = TelriDor.Web.Config.UserConfigSetting.IfUseValidDate;
            Context["ifmulticode"] = TelriDor.Web.Config.UserConfigSetting.IfMultiCode;
        }

        /// <summary>
        /// The report title is fixed and does not depend on any parameter.
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            //设置报表标题
            return new ReportPageInfo
            {
                PageTitle = "销售二维表明细账本"
            };
        }

        /// <summary>
        /// 设置价格名称从价格名称设置表里面查询
        /// </summary>
        private void SetPriceNameShow()
        {
            // Column 2 of each row is SetName, the third field in the query. Rows come back
            // ordered by ID, so each row's position fixes which price it labels.
            var priceTable = serachPriceNames();
            // All 19 positions are read, so a table with fewer rows falls back to the default
            // labels for every price rather than only the missing ones.
            if (priceTable.Rows.Count >= 19)
            {
                // Rows 0 to 4 label the five preset buy prices. An empty SetName, including a
                // database null whose ToString is empty, falls back to the default label.
                Context["preBuyPrice1ShowName"] = !string.IsNullOrEmpty(priceTable.Rows[0][2].ToString()) ? priceTable.Rows[0][2].ToString() : "预设进价1";
                Context["preBuyPrice2ShowName"] = !string.IsNullOrEmpty(priceTable.Rows[1][2].ToString()) ? priceTable.Rows[1][2].ToString() : "预设进价2";
                Context["preBuyPrice3ShowName"] = !string.IsNullOrEmpty(priceTable.Rows[2][2].ToString()) ? priceTable.Rows[2][2].ToString() : "预设进价3";
                Context["preBuyPrice4ShowName"] = !string.IsNullOrEmpty(priceTable.Rows[3][2].ToString()) ? priceTable.Rows[3][2].ToString() : "预设进价4";
                Context["preBuyPrice5ShowName"] = !string.IsNullOrEmpty(priceTable.Rows[4][2].ToString()) ? priceTable.Rows[4][2].ToString() : "预设进价5";

                // Rows 6 to 15 label preset sale prices 1 to 10, and rows 16 to 18 label the
                // retail, highest sale and lowest sale prices.
                Context["preSalePrice1ShowName"] = !string.IsNullOrEmpty(priceTable.Rows[6][2].ToString()) ? priceTable.Rows[6][2].ToString() : "预设售价1";
                Context["preSalePrice2ShowName"] = !string.IsNullOrEmpty(priceTable.Rows[7][2].ToString()) ? priceTable.Rows[7][2].ToString() : "预设售价2";
                Context["preSalePrice3ShowName"] = !string.IsNullOrEmpty(priceTable.Rows[8][2].ToString()) ? priceTable.Rows[8][2].ToString() : "预设售价3";
                Context["preSalePrice4ShowName"] = !string.IsNullOrEmpty(priceTable.Rows[9][2].ToString()) ? priceTable.Rows[9][2].ToString() : "预设售价4";
                Context["preSalePrice5ShowName"] = !string.IsNullOrEmpty(priceTable.Rows[10][2].ToString()) ? priceTable.Rows[10][2].ToString() : "预设售价5";
                Context["preSalePrice6ShowName"] = !string.IsNullOrEmpty(priceTable.Rows[11][2].ToString()) ? priceTable.Rows[11][2].ToString() : "预设售价6";
                Context["preSalePrice7ShowName"] = !string.IsNullOrEmpty(priceTable.Rows[12][2].ToString()) ? priceTable.Rows[12][2].ToString() : "预设售价7";
                Context["preSalePrice8ShowName"] = !string.IsNullOrEmpty(priceTable.Rows[13][2].ToString()) ? priceTable.Rows[13][2].ToString() : "预设售价8";
                Context["preSalePrice9ShowName"] = !string.IsNullOrEmpty(priceTable.Rows[14][2].ToString()) ? priceTable.Rows[14][2].ToString() : "预设售价9";
                Context["preSalePrice10ShowName"] = !string.IsNullOrEmpty(priceTable.Rows[15][2].ToString()) ? priceTable.Rows[15][2].ToString() : "预设售价10";
                Context["retailPriceShowName"] = !string.IsNullOrEmpty(priceTable.Rows[16][2].ToString()) ? priceTable.Rows[16][2].ToString() : "零售价";
                Context["topSalePriceShowName"] = !string.IsNullOrEmpty(priceTable.Rows[17][2].ToString()) ? priceTable.Rows[17][2].ToString() : "最高售价";
                Context["lowSalePriceShowName"] = !string.IsNullOrEmpty(priceTable.Rows[18][2].ToString()) ? priceTable.Rows[18][2].ToString() : "最低售价";
                // Row 5 sits between the buy and sale blocks and labels the highest buy price.
                Context["topBuyPriceShowName"] = !string.IsNullOrEmpty(priceTable.Rows[5][2].ToString()) ? priceTable.Rows[5][2].ToString() : "最高进价";


            }
            else
            {
                // These are the same default labels used above for empty names.
                Context["preBuyPrice1ShowName"] = "预设进价1";
                Context["preBuyPrice2ShowName"] = "预设进价2";
                Context["preBuyPrice3ShowName"] = "预设进价3";
                Context["preBuyPrice4ShowName"] = "预设进价4";
                Context["preBuyPrice5ShowName"] = "预设进价5";

                Context["preSalePrice1ShowName"] = "预设售价1";
                Context["preSalePrice2ShowName"] = "预设售价2";
                Context["preSalePrice3ShowName"] = "预设售价3";
                Context["preSalePrice4ShowName"] = "预设售价4";
                Context["preSalePrice5ShowName"] = "预设售价5";
                Context["preSalePrice6ShowName"] = "预设售价6";
                Context["preSalePrice7ShowName"] = "预设售价7";
                Context["preSalePrice8ShowName"] = "预设售价8";
                Context["preSalePrice9ShowName"] = "预设售价9";
                Context["preSalePrice10ShowName"] = "预设售价10";
                Context["retailPriceShowName"] = "零售价";
                Context["topSalePriceShowName"] = "最高售价";
                Context["lowSalePriceShowName"] = "最低售价";
                Context["topBuyPriceShowName"] = "最高进价";
            }
        }
        /// <summary>
        /// 根据类型查询价格名称
        /// </summary>
        /// <returns></returns>
        private System.Data.DataTable serachPriceNames()
        {
            // Every price name row is returned, unfiltered, ordered by ID to give the positional
            // order that SetPriceNameShow depends on.
            var sql = $" SELECT ps.FiledName,ps.DefaultName,ps.SetName FROM  Bas_PriceNameSet ps ORDER BY ps.ID ";

            // The connection is disposed when the using block exits, after QueryDataTable has
            // already returned the filled table.
            using (var conn = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                return conn.QueryDataTable(sql);

            }
        }
        #region 获取单据配置
        /// <summary>
        /// This is callable from the client through Ajax. It maps a bill type to its load URL
        /// through the selector service and adds no logic of its own.
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public TelriDor.Web.CommonModules.Selectors.BillLoadUrl GetLoadUrl(int billtype)
        {
            return Web.CommonModules.Selectors.SelectorUtilsService.GetLoadUrl(billtype);
        }
        #endregion
        /// <summary>
        /// This override only forwards to the base implementation and does not change the result.
        /// </summary>
        public override IDictionary<string, string> GetPageConfigID(List<string> pageConfigID)
        {
            return base.GetPageConfigID(pageConfigID);
        }


    }
}

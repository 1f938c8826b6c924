/*
 * Configures a sales statistics detail report whose permissions, page identity, title and several
 * display flags depend on pageParams.InputType, where "P", "E" and "B" select the goods, employee
 * and client variants. The constructor loads grid column visibility before anything else runs.
 * Initialize then copies date range, user configuration flags, permission keys and a data provider
 * built from pageParams into Context for the view. The override methods each map InputType to
 * identifiers the base controller uses. Price label names come from a positional read of the price
 * name table, with fixed default labels as a fallback.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.UI;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;

namespace TelriDor.Web.ReportModules.Sale.StatTypeDetailBase
{
    public class StatTypeDetailBase : ReportBaseController<StatTypeDetailBasePagaParams>
    {
        public override void Initialize()
        {
            // The base initialization runs first, so pageParams and the settings objects are read
            // only after the base class has prepared them.
            base.Initialize();
            #region 默认值
            Context["startdate"] = pageParams.StartDate;
            Context["enddate"] = pageParams.EndDate;
            Context["userDeRowCount"] = UserInfoSetting.UserDeRowCount;
            Context["showStype"] = UserConfigSetting.IfSType;
            // Gridtype 2 turns on only the discount columns and 1 turns on only the tax columns.
            // Gridtype 4 sets both this flag and the next, so for example Gridtype 4 gives
            // discountgridtype true and taxgridtype true.
            Context["discountgridtype"] = UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4;
            Context["taxgridtype"] = UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4;
            Context["SearchButton"] = pageParams.InputType == "P" ? LimitSetting.LIMIT_GOODS_SALE_STAT_SEARCH : pageParams.InputType == "E" ? LimitSetting.LIMIT_EMPLOYEE_SALE_STAT_SEARCH : LimitSetting.LIMIT_CLIENT_SALE_STAT_SEARCH;
            Context["PrintButton"] = pageParams.InputType == "P" ? LimitSetting.LIMIT_GOODS_SALE_STAT_PRINT : pageParams.InputType == "E" ? LimitSetting.LIMIT_EMPLOYEE_SALE_STAT_PRINT : LimitSetting.LIMIT_CLIENT_SALE_STAT_PRINT;
            Context["ExportButton"] = pageParams.InputType == "P" ? LimitSetting.LIMIT_GOODS_SALE_STAT_EXPORT : pageParams.InputType == "E" ? LimitSetting.LIMIT_EMPLOYEE_SALE_STAT_EXPORT : LimitSetting.LIMIT_CLIENT_SALE_STAT_EXPORT;
            // The data provider gets the same pageParams instance that drives these flags, so the
            // query sees the same InputType and date range as the view.
            Context["saleStatSource"] = new StatTypeDetailBaseDataProvider(pageParams);
            Context["showstype"] = VersionInfo.IsS9Version();
            Context["isthirdpay"] = UserConfigSetting.UsedThirdPartyPay;
            Context["usecargo"] = UserConfigSetting.mngcargospace;
            Context["usefreeitem"] = UserConfigSetting.IsFreeItem;
            Context["usegoodsnumber"] = UserConfigSetting.IfUseGoodsNumber;
            Context["useproducate"] = UserConfigSetting.IfUseProduceDate;
            Context["usevaliddate"] = UserConfigSetting.IfUseValidDate;
            Context["IfMultiCode"] = UserConfigSetting.IfMultiCode;
            Context["showGoodsImg"] = (pageParams.InputType == "P" && UserConfigSetting.PrintGoodsPic);
            Context["ReportSettingsDoubleUnit"] = UserConfigSetting.DoubleUnit && pageParams.InputType == "P";
            // The value is true exactly when InputType is "E"; the 1/0 conversion does not change
            // the result.
            Context["showEtype"] = (pageParams.InputType == "E" ? 1 : 0) != 0;
            Context["isDealBCustomer"] = (pageParams.InputType == "B");
            // A client report with third party payment turned off sets isDealBCustomer but leaves
            // isBCustomer false.
            Context["isBCustomer"] = (pageParams.InputType == "B" && UserConfigSetting.UsedThirdPartyPay);
            #endregion
        }

        public StatTypeDetailBase()
        {
            // The service is resolved here in the constructor, so DtColumns is filled before
            // Initialize runs.
            IPublicAppService publicApp = Resolve<IPublicAppService>();
            // Column visibility is looked up under the fixed key "saleOrder" for the session's
            // EID. It is therefore the same for every InputType.
            DtColumns = publicApp.GetReportGridVisibleControlRight("saleOrder", SessionManager.EID);
        }

        /// <summary>
        /// 初始化价格名称显示
        /// </summary>
        private void SetPriceNameShow()
        {
            // This needs at least 19 rows. Fewer rows, even 18, send every label to its default in
            // the else branch.
            DataTable dt = serachPriceNames();
            // Column 2 is SetName. A null SetName converts through ToString to an empty string, so
            // it also falls back to the default label.
            if (dt.Rows.Count >= 19)
            {
                // Rows 0 to 4 hold the five buy prices. Row 5 is read last, for the top buy price,
                // and rows 6 to 15 hold sale prices 1 to 10.
                Context["preBuyPrice1ShowName"] = !string.IsNullOrEmpty(dt.Rows[0][2].ToString()) ? dt.Rows[0][2].ToString() : "预设进价1";
                Context["preBuyPrice2ShowName"] =   !string.IsNullOrEmpty(dt.Rows[1][2].ToString()) ? dt.Rows[1][2].ToString() : "预设进价2";
                Context["preBuyPrice3ShowName"] =   !string.IsNullOrEmpty(dt.Rows[2][2].ToString()) ? dt.Rows[2][2].ToString() : "预设进价3";
                Context["preBuyPrice4ShowName"] =   !string.IsNullOrEmpty(dt.Rows[3][2].ToString()) ? dt.Rows[3][2].ToString() : "预设进价4";
                Context["preBuyPrice5ShowName"] =   !string.IsNullOrEmpty(dt.Rows[4][2].ToString()) ? dt.Rows[4][2].ToString() : "预设进价5";
                Context["preSalePrice1ShowName"] =  !string.IsNullOrEmpty(dt.Rows[6][2].ToString()) ? dt.Rows[6][2].ToString() : "预设售价1";
                Context["preSalePrice2ShowName"] =  !string.IsNullOrEmpty(dt.Rows[7][2].ToString()) ? dt.Rows[7][2].ToString() : "预设售价2";
                Context["preSalePrice3ShowName"] =  !string.IsNullOrEmpty(dt.Rows[8][2].ToString()) ? dt.Rows[8][2].ToString() : "预设售价3";
                Context["preSalePrice4ShowName"] =  !string.IsNullOrEmpty(dt.Rows[9][2].ToString()) ? dt.Rows[9][2].ToString() : "预设售价4";
                Context["preSalePrice5ShowName"] =  !string.IsNullOrEmpty(dt.Rows[10][2].ToString()) ? dt.Rows[10][2].ToString() : "预设售价5";
                Context["preSalePrice6ShowName"] =  !string.IsNullOrEmpty(dt.Rows[11][2].ToString()) ? dt.Rows[11][2].ToString() : "预设售价6";
                Context["preSalePrice7ShowName"] =  !string.IsNullOrEmpty(dt.Rows[12][2].ToString()) ? dt.Rows[12][2].ToString() : "预设售价7";
                Context["preSalePrice8ShowName"] =  !string.IsNullOrEmpty(dt.Rows[13][2].ToString()) ? dt.Rows[13][2].ToString() : "预设售价8";
                Context["preSalePrice9ShowName"] =  !string.IsNullOrEmpty(dt.Rows[14][2].ToString()) ? dt.Rows[14][2].ToString() : "预设售价9";
                Context["preSalePrice10ShowName"] =  !string.IsNullOrEmpty(dt.Rows[15][2].ToString()) ? dt.Rows[15][2].ToString() : "预设售价10";
                // Rows 16, 17 and 18 give retail, top sale and lowest sale price. A row beyond
                // index 18 is ignored.
                Context["retailPriceShowName"] =    !string.IsNullOrEmpty(dt.Rows[16][2].ToString()) ? dt.Rows[16][2].ToString() : "零售价";
                Context["topSalePriceShowName"] =    !string.IsNullOrEmpty(dt.Rows[17][2].ToString()) ? dt.Rows[17][2].ToString() : "最高售价";
                Context["lowSalePriceShowName"] =   !string.IsNullOrEmpty(dt.Rows[18][2].ToString()) ? dt.Rows[18][2].ToString() : "最低售价";
                Context["topBuyPriceShowName"] =    !string.IsNullOrEmpty(dt.Rows[5][2].ToString()) ? dt.Rows[5][2].ToString() : "最高进价";
            }
            else
            {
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
        /// 查询价格名称设置
        /// </summary>
        private DataTable serachPriceNames()
        {
            // The using block disposes the context after the query, so the returned DataTable has
            // to be fully loaded by QueryDataTable before the context closes.
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // The rows are ordered by id; the positional reads in SetPriceNameShow depend on
                // it.
                string strSql = @" SELECT ps.FiledName,ps.DefaultName,ps.SetName FROM  Bas_PriceNameSet ps ORDER BY ps.ID ";
                return db.QueryDataTable(strSql);
            }
        }

        /// <summary>
        /// Exposed for client script calls; the bill type is passed straight to the selector
        /// service, which builds the URL.
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            // For "B" and "P" the base value is replaced, while "E" and other types keep the base
            // result. Either way "_0" is appended. For example, "P" yields
            // "LIMIT_GOODS_SALE_STAT_0".
            var result = base.InitConfigId(entity);
            if (pageParams.InputType == "B")
            {
                result = "LIMIT_CLIENT_SALE_STAT";
            }
            if (pageParams.InputType == "P")
            {
                result = "LIMIT_GOODS_SALE_STAT";
            }
            return String.Format("{0}_0", result);
        }

        public override string IdentityID()
        { 
            // Only "B" maps to the client identity. "P", "E" and any other value all return the
            // goods identity.
            if (pageParams.InputType == "B")
            {
                return "LIMIT_CLIENT_SALE_STAT";
            }
            if (pageParams.InputType == "P")
            {
                return "LIMIT_GOODS_SALE_STAT";
            }
            return "LIMIT_GOODS_SALE_STAT";
        }

        public override ReportPageInfo GetPageInfo()
        {
            // An InputType other than "B", "P" or "E" leaves both values empty, and the page info
            // is returned with an empty id and title.
            string PageID = "";
            string PageTitle = "";
            if (pageParams.InputType == "B")
            {
                PageID = "LIMIT_CLIENT_SALE_STAT";
                PageTitle = "客户销售统计明细表";
            }
            if (pageParams.InputType == "P")
            {
                PageID = "LIMIT_GOODS_SALE_STAT";
                PageTitle = "商品销售统计明细表";
            }
            if (pageParams.InputType == "E")
            {
                PageID = "LIMIT_EMPLOYEE_SALE_STAT";
                PageTitle = "职员销售统计明细表";
            }
            return new ReportPageInfo() { PageID = PageID, PageTitle = PageTitle };

        }

        public override IDictionary<string, string> GetPageConfigID(List<string> pageConfigID)
        {
            // The base mapping is adjusted in place and returned.
            var config = base.GetPageConfigID(pageConfigID);
            if (pageParams.InputType == "B")
            {
                // For the client report, the value under key "376" is switched to "377" only when
                // the base mapping already has that key. No new entry is added, and the other
                // report types keep the base value.
                if (config.Keys.Contains("376"))
                    config["376"] = "377";
            }

            return config;
        }
    }

}

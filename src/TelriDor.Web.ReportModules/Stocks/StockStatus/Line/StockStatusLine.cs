/*
 * Serves a stock status report laid out as a flat list. The constructor resolves the public app
 * service and loads the grid columns this operator may see. Initialize then puts a data provider
 * built from pageParams into Context, together with permission and configuration flags the view
 * reads. Three web methods use that setup: one returns cost-price column settings for a price
 * type, one exports the provider's rows and totals to Excel, and one looks up a stock's sonnum.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Transactions;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using JalviTec.ORM;
using DbParams = JalviTec.ORM.SqlParameters;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.ReportModules.Common;
using TelriDor.DbConnection;

using TelriDor.Web.CoreModules.UI.Tools.Excel;
using System.IO;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.Logger;

namespace TelriDor.Web.ReportModules.Stocks.StockStatus.Line
{
    public class StockStatusLine : ReportBaseController<StockStatusLinePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // The provider is handed pageParams as they stand at Initialize, so base.Initialize
            // must run first to fill them.
            Context["StockStatusLineDataSource"] = new StockStatusLineDataProvider(pageParams);
            Context["DisplayPath"] = pageParams.DisplayPath;
            Context["PricesType"] = this.GetPriceType();
            Context["isserial"] = UserConfigSetting.SerialNumberFunction;
            Context["isSerialShow"] = UserConfigSetting.SerialNumberFunction && LimitSetting.LIMIT_SERIAL_DEAL_SEARCH;//序列号功能,有序列号权限
            Context["checkdetails"] = LimitSetting.LIMIT_GOODS_DETAIL_SEARCH;//是否显示商品明细
            Context["checkitemdetails"] = UserConfigSetting.IsFreeItem && LimitSetting.LIMIT_STOCKITEMDETAIL_SEARCH;//是否显示自由项明细权限
            Context["isExport"] = LimitSetting.LIMIT_GOODS_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_GOODS_PRINT;
            Context["isshowkcfb"] = LimitSetting.LIMIT_GOODS_DISTRIBUTING_SEARCH;//查看库存分布权限
            // Costing other than 0 always gives true. With Costing 0 the flag is true only if any
            // of the three goods-number or date settings is on. For example, Costing 0 with all
            // three off gives false.
            Context["isshowbitch"] = UserConfigSetting.Costing != 0 ? true : ((UserConfigSetting.Costing == 0) && (UserConfigSetting.IifUseGoodsNumber || UserConfigSetting.IfUseValidDate || UserConfigSetting.IfUseProduceDate));//批号
            Context["IsUseAllotOnpassage"] = UserConfigSetting.UseGoodsAllotIntranAndCheck;//启用在途调拨             
            Context["isusedoubleunit"] = UserConfigSetting.DoubleUnit;
            Context["allowExport"] = LimitSetting.LIMIT_GOODS_EXPORT;//导出权限
            Context["Limit_Costcalculation"] = LimitSetting.LIMIT_COSTCALCULATION;
        }
        //币种信息
        DataTable GetPriceType()
        {
            // Runs the Web_SelectPriceSet stored procedure for the current operator and returns
            // its table. The context is disposed when the using block ends.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dtPriceType = new DataTable();

                var dbParams = new SqlDbParameters();
                dbParams.Add("@OperatorID", SessionManager.EID);
                return dbContext.QueryDataTable("Web_SelectPriceSet", dbParams, null, commandType: CommandType.StoredProcedure);
            }
        }

        #region 解决二次配置功能
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            string strPageID = "LIMIT_GATHERING_LINE_SEARCH";
            // The entity argument is not read, so every call returns
            // "LIMIT_GATHERING_LINE_SEARCH_0".
            return string.Format("{0}_0", strPageID);
        }
        /// <summary>
        /// 返回报表的界面信息
        /// </summary>
        /// <returns></returns>
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageID = "LIMIT_GATHERING_LINE_SEARCH",
                PageTitle = "库存状况线性表"
            };
        }
        #endregion
        #region 构造

        /// <summary>
        /// 公用应用接口
        /// </summary>
        public IPublicAppService PublicAppService { get; private set; }
        /// <summary>
        /// 无参的构造函数
        /// </summary>

        public StockStatusLine()
        {
            PublicAppService = Resolve<IPublicAppService>();
            // DtColumns is filled once per controller instance, under the "stockStatus" key for
            // the session's EID.
            DtColumns = this.PublicAppService.GetReportGridVisibleControlRight("stockStatus", SessionManager.EID);
        }
        #endregion



        #region 本报表需要设置的公共报表方法
        /// <summary>
        /// 根据币种类型更新列显示
        /// </summary>
        /// <param name="pricetype"></param>
        /// <returns></returns>
        [WebMethod]
        public string ShowCostPrice(int pricetype)
        {
            return ReportModules.Common.ReportCommonSettings.LimitConfig.ShowCostPrice(pricetype);
        }
        /// <summary>
        /// 导出Excel
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public string ExportExcel(List<ColumnsInfo> CunInfo, string titleName, string pageId)
        {
            // Without export permission the caller gets an empty string and no export runs.
            if (!LimitSetting.LIMIT_GOODS_EXPORT)
            {
                return string.Empty;
            }
            var burden = GetPagerDataSource(pageId) as StockStatusLineDataProvider;
            // Asks for 999999999 rows from offset 0, so the export covers the full result rather
            // than the on-screen page.
            var dtResult = burden.GetDataTable(0, 999999999);
            var sumCollection = new SummaryItemCollection();
            (burden as IPagerDataSummary).AddSummaryItems(sumCollection);

            string fullHost = Request.Url.Authority;
            string headHost;
            headHost = Request.Url.Scheme + "://" + fullHost;
            string result = new ExcelHelper().Export(dtResult, CunInfo, titleName, headHost, sumCollection);
            return result;
        }
        #endregion
        /// <summary>
        /// 判断库存是否为组装
        /// </summary>
        /// <param name="kid"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetStockSonNum(string kid)
        {
            // A comma-separated value such as "3,7" splits into two parts, so "1" is returned
            // without touching the database.
            if (kid.Split(',').Length > 1)
            {
                return "1";
            }

            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dtBurden = new DataTable();
                var dbParams = new SqlDbParameters();
                dbParams.Add("@kid", kid);
                // The parameterized query returns the first matching row's sonnum as a string, or
                // the default when no row has that kid.
                return dbContext.QueryFirstOrDefault<string>("select sonnum from Bas_Stock where kid=@kid", dbParams);
            }
        }
    }
}

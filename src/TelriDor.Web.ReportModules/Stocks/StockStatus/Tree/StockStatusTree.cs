/*
 * Builds the stock status tree report page. Initialize clears the pre-layer flag and hands the
 * page parameters to a tree data provider. It then loads the operator's price types and publishes
 * permission and configuration flags, which the view uses to decide which menus and columns
 * appear. Two web methods serve the page afterwards: one returns cost price text for a chosen
 * price type, and the other reports a stock entry's child count.
 */
using System;
using System.Web;
using System.Linq;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using System.Data;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Web.ReportModules.Common;
using TelriDor.Web.Models;
using TelriDor.Web.Core.DataProviderQuery;
using JalviTec.ORM;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.Stocks.StockStatus.Tree
{

    public class StockStatusTree : ReportBaseController<StockStatusTreePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            // Set before the data provider is built from the same parameter object, so the
            // provider is created with the flag already false.
            base.pageParams.IsPreLayer = false;
            Context["StockStatusTreeDataSource"] = new StockStatusTreeDataProvider(base.pageParams);
            Context["PricesType"] = GetPriceType();

            //根据权限动态加载菜单
            Context["checkdetails"] = LimitSetting.LIMIT_GOODS_DETAIL_SEARCH;
            // Item and serial menus need both the feature switch and the permission; with the
            // feature off the flag is false whatever the permission.
            Context["checkitemdetails"] = UserConfigSetting.IsFreeItem ? LimitSetting.LIMIT_STOCKITEMDETAIL_SEARCH : false;
            Context["isSerialShow"] = UserConfigSetting.SerialNumberFunction ? LimitSetting.LIMIT_SERIAL_DEAL_SEARCH : false;
            Context["isExport"] = LimitSetting.LIMIT_GOODS_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_GOODS_PRINT;
            // Batch columns show under any costing method other than 移动加权 (0, as the line page
            // tests it); under that method only when batch number, valid date or production date
            // tracking is in use.
            Context["isshowbitch"] = UserConfigSetting.Costing != (int)CostType.移动加权 ? true
            : (UserConfigSetting.Costing == (int)CostType.移动加权 ? (UserConfigSetting.IifUseGoodsNumber
            || UserConfigSetting.IfUseValidDate || UserConfigSetting.IfUseProduceDate)
            : false);
            Context["isshowkcfb"] = LimitSetting.LIMIT_GOODS_DISTRIBUTING_SEARCH;
            Context["IsUseAllotOnpassage"] = UserConfigSetting.UseGoodsAllotIntranAndCheck;
            Context["isusedoubleunit"] = UserConfigSetting.DoubleUnit;
            Context["Limit_Costcalculation"] = LimitSetting.LIMIT_COSTCALCULATION;
          

        }

        /// <summary>
        /// Runs the Web_SelectPriceSet procedure for the current session operator and returns its
        /// rows as the price type list.
        /// </summary>
        private DataTable GetPriceType()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                //获取价格类别
                var priceParams = new SqlDbParameters();
                priceParams.Add("@OperatorID", SessionManager.EID);
                return db.QueryDataTable("Web_SelectPriceSet", priceParams);
            }
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo { PageID = "LIMIT_GATHERING_SEARCH", PageTitle = "库存状况树形表" };
        }

        /// <summary>
        /// Ignores the entity and always returns LIMIT_GATHERING_SEARCH_0, the page ID from
        /// GetPageInfo with a _0 suffix.
        /// </summary>
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            var pageID = "LIMIT_GATHERING_SEARCH";
            return string.Format("{0}_0", pageID);
        }

        [WebMethod]//计算成本价
        public string ShowCostPrice(int pricetype)
        {
            return TelriDor.Web.ReportModules.Common.ReportCommonSettings.LimitConfig.ShowCostPrice(pricetype);
        }

        /// <summary>
        /// 根据品牌判断其下子商品子品牌数量
        /// </summary>
        /// <param name="kid"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetStockSonNum(string kid)
        {
            // Input holding more than one comma-separated ID answers "1" without a query; for
            // example "3,7" splits into two parts. A single ID, including an empty string, goes on
            // to the lookup below.
            if (kid.Split(',').Count() > 1)
                return "1";
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters param = new SqlDbParameters();//设置参数
                param.Add("@kid", kid);
                // Returns the sonnum column of the Bas_Stock row whose kid matches, as a string.
                return db.QueryFirstOrDefault<string>("select sonnum from Bas_Stock where kid=@kid", param);
            }
        }
    }
}

/*
 * Sets up the line-style stock distribution report page. Initialize builds the data provider from
 * the page parameters and fills the view context with export and print rights, the double-unit
 * switch, a product-classification flag and the sort options. GetConfig is an Ajax method that
 * reads the per-EID display settings and returns which column groups the page should show.
 */
using Galbenia.Web;
using TelriDor.Web.FrameWorks;
using System.Data;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script;
using Galbenia.Web.Entity;
using TelriDor.Web.ReportModules.Common;
using Galbenia.Web.Models;
using System;
using System.Linq;
using Galbenia.Web.Ajax;
using TelriDor.Web.Models;
using TelriDor.Web.Config;
using TelriDor.DbConnection;

namespace TelriDor.Web.ReportModules.Stocks.StockDistribute.StockDistributeLine
{
    /// <summary>
    /// 库存分布(线型）
    /// </summary>
    public class StockDistributeLine : ReportBaseController<StockDistributeLinePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["StockDistributeLineDataSource"] = new StockDistributeLineDataProvider(pageParams);
            //判断打印导出权限
            Context["isExport"] = LimitSetting.LIMIT_GOODS_DISTRIBUTING_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_GOODS_DISTRIBUTING_PRINT;
            Context["IsDoubleUnit"] = UserConfigSetting.DoubleUnit;
            // True only when the system classification setting is exactly "1" or "999"; any other
            // value, null included, gives false.
            Context["ProdcutClassify"] = SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999";
            // Only in double-unit mode does the sort list get a floatqty entry, which matches
            // GetConfig hiding the floating-quantity column when double units are off.
            if (UserConfigSetting.DoubleUnit)
            {
                // Comma-separated "sort key=label" pairs, where the keys here are the report's
                // column names.
                Context["ListItems"] = "总计账面库存=按总计账面库存排序,floatqty=按浮动数量排序,总计成本均价=按成本均价排序,总计成本金额=按成本金额排序,商品编号=按商品编号排序,商品名称=按商品名称排序";
            }
            else
            {
                Context["ListItems"] = "总计账面库存=按总计账面库存排序,总计成本均价=按成本均价排序,总计成本金额=按成本金额排序,商品编号=按商品编号排序,商品名称=按商品名称排序";
            }
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageTitle = "库存分布线性表"
            };
        }

        [WebMethod]
        public HashObject GetConfig()
        {
            // Each flag starts true, so with no config row for this EID and report type 0 nothing
            // is turned off before the double-unit check below.
            bool isshowfloat = true;
            bool showcost = true;
            bool isshowcustomassistqty = true;
            HashObject ht = new HashObject();

            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var p = new SqlDbParameters();
                p.Add("@EID", SessionManager.EID);
                p.Add("@REPORTTYPE", 0);

                DataRow row = dbContext.ExecuteFirstRowSQL("select * from Sys_StockDistribute_Config where REPORTTYPE=@REPORTTYPE and eid=@EID", p);
                if (row != null)
                {
                    if (!Convert.ToBoolean(row["IsShowFloatQty"]))
                    {
                        isshowfloat = false;
                    }
                    if (!Convert.ToBoolean(row["IsShowCost"]))
                    {
                        showcost = false;
                    }
                    if (!Convert.ToBoolean(row["IsShowCustomassistQty"]))
                    {
                        isshowcustomassistqty = false;
                    }
                }
                // Floating and custom assist quantities need double units as well as the stored
                // setting, while cost visibility follows the stored setting alone; the same three
                // keys are returned whether or not a row was found.
                ht["isshowfloat"] = isshowfloat && UserConfigSetting.DoubleUnit;
                ht["showcost"] = showcost;
                ht["isshowcustomassistqty"] = isshowcustomassistqty && UserConfigSetting.DoubleUnit;
                return ht;
            }


        }
    }
}

/*
 * Controller for the line-form cargo-location distribution report. Initialize fills the page
 * Context with a GoodsAllocateLineDataProvider, the export and print permission values, the
 * double-unit flag and the sort options. The Ajax method GetConfig reports which optional columns
 * to show. As on the grid form, UserConfigSetting.DoubleUnit decides both the sort list and the
 * floating-quantity and custom-assist flags.
 */
using System;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using Galbenia.Web.Ajax;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using System.Data;

namespace TelriDor.Web.ReportModules.Stocks.GoodsAllocate
{
    public class GoodsAllocateLine : ReportBaseController<GoodsAllocateLinePageParam>
    {
        /// <summary>
        /// 初始化方法
        /// </summary>
        public override void Initialize()
        {

            base.Initialize();
            Context["GoodsAllocateLineDataSource"] = new GoodsAllocateLineDataProvider(pageParams);
            Context["isExport"] = TelriDor.Web.Config.LimitSetting.LIMIT_DEPOSITORY_DISTRIBUTING_EXPORT;
            Context["isPrint"] = TelriDor.Web.Config.LimitSetting.LIMIT_DEPOSITORY_DISTRIBUTING_PRINT;
            Context["IsDoubleUnit"] = TelriDor.Web.Config.UserConfigSetting.DoubleUnit;
            // ListItems holds comma-separated field=label pairs. The floating-quantity sort is
            // offered only with double units, matching the column GetConfig allows.
            if (UserConfigSetting.DoubleUnit)
            {
                Context["ListItems"] = "总计账面库存=按总计账面库存排序,总计浮动数量=按浮动数量排序,总计成本均价=按成本均价排序,总计成本金额=按成本金额排序,usercode=按商品编号排序,fullname=按商品名称排序";
            }
            else
            {
                Context["ListItems"] = "总计账面库存=按总计账面库存排序,总计成本均价=按成本均价排序,总计成本金额=按成本金额排序,usercode=按商品编号排序,fullname=按商品名称排序";
            }
        }

        /// <summary>
        /// 获取页面信息
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            ReportPageInfo info = new ReportPageInfo();
            info.PageTitle = "货位分布线性表";
            return info;
        }
        /// <summary>
        ///     获取参数，是否显示浮动数量、成本均价、自定义辅助数量
        /// </summary>
        [WebMethodAttribute()]
        public HashObject GetConfig()
        {
            // All three flags default to true, so a missing config row leaves every column visible
            // that the unit setting allows.
            bool isshowfloat = true;
            bool showcost = true;
            bool isshowcustomassistqty = true;
            HashObject res = new HashObject();

            // This reads the same report type 1 settings row as the grid form, keyed on the
            // session's enterprise ID.
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>(string.Empty).Create())
            {
                SqlDbParameters sqlParams = new SqlDbParameters();
                sqlParams.Add("@EID", SessionManager.EID);
                sqlParams.Add("@REPORTTYPE", 1);
                DataRow dr = db.ExecuteFirstRowSQL("select * from Sys_StockDistribute_Config where REPORTTYPE=@REPORTTYPE and eid=@EID", sqlParams);
                // A null row keeps the defaults. A stored false clears its flag, and the float and
                // custom-assist flags are then ANDed with DoubleUnit. For example, a stored true
                // with DoubleUnit off still returns false.
                if (dr != null)
                {
                    if (!Convert.ToBoolean(dr["IsShowFloatQty"]))
                    {
                        isshowfloat = false;
                    }
                    if (!Convert.ToBoolean(dr["IsShowCost"]))
                    {
                        showcost = false;
                    }
                    if (!Convert.ToBoolean(dr["IsShowCustomassistQty"]))
                    {
                        isshowcustomassistqty = false;
                    }
                }
                //双单位且设置了显示浮动数量
                res["isshowfloat"] = (isshowfloat && UserConfigSetting.DoubleUnit);
                //设置了显示成本均价
                res["showcost"] = showcost;
                //双单位且设置了显示自定义辅助数量
                res["isshowcustomassistqty"] = (isshowcustomassistqty && UserConfigSetting.DoubleUnit);
                return res;
            }
        }
    }
}

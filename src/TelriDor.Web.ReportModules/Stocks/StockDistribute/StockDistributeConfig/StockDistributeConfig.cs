/*
 * Page controller for a user's stock distribution display settings, stored per session EID and
 * report type. Initialize loads the stored row for pageParams.ReportType and publishes the
 * resulting flags into Context. Save replaces that row with the new values. With no stored row
 * every flag stays on.
 */
using System;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.ReportModules.Common;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using Galbenia.Web.Ajax;
using System.Data;

namespace TelriDor.Web.ReportModules.Stocks.StockDistribute.StockDistributeConfig
{
    public class StockDistributeConfig : ParamsPagerController<StockDistributeConfigPageParam>
    {
        /// <summary>
        /// 页面加载
        /// </summary>
        public override void Initialize()
        {

            base.Initialize();
            // Each flag starts true and only a stored false turns it off, so a user without saved
            // settings sees IsShowFloatQty, IsShowCost and IsShowCustomassistQty all enabled.
            bool showfloatqty = true;
            bool showcost = true;
            bool showcustomassistqty = true;
            DataRow dr = GetUserStockConfig(pageParams.ReportType);
            if (dr != null)
            {
                if (!System.Convert.ToBoolean(dr["IsShowFloatQty"]))
                { showfloatqty = false; }
                if (!System.Convert.ToBoolean(dr["IsShowCost"]))
                { showcost = false; }
                if (!System.Convert.ToBoolean(dr["IsShowCustomassistQty"]))
                { showcustomassistqty = false; }


            }
            Context["showfloatqty"] = showfloatqty;
            Context["showcost"] = showcost;
            Context["shocustomassistqty"] = showcustomassistqty;
            Context["IsDoubleUnit"] = UserConfigSetting.DoubleUnit;
            // "show" is true only for report types 0 and 1; every other type gets false.
            Context["show"] = (pageParams.ReportType == 0 || pageParams.ReportType == 1);

        }

        /// <summary>
        /// 保存当前设置的参数
        /// </summary>
        /// <param name="IsShowFloatQty"></param>
        /// <param name="IsShowCost"></param>
        /// <param name="ReportType"></param>
        /// <returns></returns>
        [WebMethod]
        public string Save(bool IsShowFloatQty, bool IsShowCost, bool IsShowCustomassistQty, int ReportType)
        {
            using (var ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters spp = new SqlDbParameters()
                {
                    { "@EID", SessionManager.EID },
                    { "@IsShowFloatQty", IsShowFloatQty },
                    { "@IsShowCost", IsShowCost },
                    { "@IsShowCustomassistQty", IsShowCustomassistQty },
                    { "@REPORTTYPE", ReportType }
                };

                // Deleting before inserting replaces any earlier row for this EID and report type,
                // so each save leaves just the new row for that pair instead of adding another.
                var result = ctx.Execute(@"
                        delete from Sys_StockDistribute_Config where eid=@eid and REPORTTYPE=@REPORTTYPE
                        insert into Sys_StockDistribute_Config (eid,IsShowFloatQty,IsShowCost,IsShowCustomassistQty,REPORTTYPE)
                        values (@eid,@IsShowFloatQty,@IsShowCost,@IsShowCustomassistQty,@REPORTTYPE)", spp);
                return result.ToString();
            }

        }
        /// <summary>
        ///  获取用户库存设置 
        /// </summary>
        /// <param name="ReportType"></param>
        /// <returns></returns>
        DataRow GetUserStockConfig(int ReportType)
        {
            // Initialize treats a null return from here as no saved settings and keeps its
            // defaults.
            using (var ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters spp = new SqlDbParameters()
                {
                    { "@EID", SessionManager.EID },
                    { "@REPORTTYPE", ReportType }
                };
                return ctx.ExecuteFirstRowSQL("select * from Sys_StockDistribute_Config where REPORTTYPE=@REPORTTYPE and eid=@EID", spp);
            }

        }

    }
}

/*
 * Backs the stock list page. Initialize writes the operator's stock permission flags, costing
 * visibility and ShowPath into Context, and creates the StockLinePagerDataSource that feeds the
 * list. WebMethods run a category-limit procedure for the current operator and return the highest
 * user code under a parent. InitConfigId fixes the page's configuration id.
 */
using Galbenia.Web.Script.UI;
using TelriDor.Web.BasicConfigModules.Base.Stock.DataSources;
using TelriDor.Web.BasicConfigModules.Base.Stock.Dtos;
using TelriDor.Web.BasicConfigModules.Base.Stock.PageRefrences;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Config;
using TelriDor.Web.BaseModules;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Web;
using Newtonsoft.Json;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.Web.BasicConfigModules.Base.CustomDesign;
using Galbenia.Common;
using TelriDor.Web.Core;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.BasicConfigModules.Base.Stock
{
    using TelriDor.Web.Models;
    using TelriDor.Web.OpManage;

    [NeedLogin]
    [AuthorityProvider(typeof(StockLimitValidator), StockPagePowerItem.SeePage)]
    public class StockLine : StockPage<StockLinePageParams>
    {
        protected IDependencyProvider Dependecies
        {
            get { return BasicConfigModuleDependencyProvider.Default; }
        }

        public override void Initialize()
        {
            base.Initialize();

            // Each LimitSetting permission is written under its own Context key for the page to
            // read.
            Context["isAdd"] = LimitSetting.LIMIT_STOCK_BASE_ADD;
            Context["isModify"] = LimitSetting.LIMIT_STOCK_BASE_MODIFY;
            Context["isDelete"] = LimitSetting.LIMIT_STOCK_BASE_DELETE;
            Context["isPrint"] = LimitSetting.LIMIT_STOCK_BASE_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_STOCK_BASE_EXPORT;
            Context["isNegativeStock"] = LimitSetting.LIMIT_BASE_AllowNegativeStock;

            // Same visibility rule as the edit page: hidden only when Costing is 1 or 3.
            Context["costingVisible"] = UserConfigSetting.Costing != 1 && UserConfigSetting.Costing != 3;

            Context["ShowPath"] = pageParams.ShowPath;
            Context["List"] = new StockLinePagerDataSource(pageParams);
        }
        [WebMethod]
        public void CheckLimitAddCopyCategory(string parid, string typeName, int type)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@parid", parid);
                param.Add("@baseType", typeName);
                param.Add("@Type", type);
                param.Add("@OperatorID", SessionManager.EID);
                // The procedure runs with the session operator's EID. The method returns nothing,
                // so the caller sees only what the procedure does or raises.
                db.ExecuteNonQueryProcedure("Web_CheckLimitAddCopyCategory", param);

            }
        }
        [WebMethod]
        public string GetMaxUsercode(string partypeId)
        {
            // UserCode is ordered as text, so "9" ranks above "10".
            var sql = @"select top 1 UserCode from Bas_Stock where ParId=@partypeId order by UserCode desc";
            var param = new SqlDbParameters();
            param.Add("@partypeId", partypeId);
            string table = "";
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                table = db.ExecuteScalar<string>(sql, param);
            }
            // ExecuteScalar yields null when the parent has no child rows; the method then returns
            // an empty string.
            if(table != null)
            {
                return table;
            }
            return "";
        }
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            // The base result is discarded, so every call returns "StockLine_0" whatever the
            // entity.
            string result = base.InitConfigId(entity);
            result = "StockLine";
            return string.Format("{0}_0", result);
        }
    }
}

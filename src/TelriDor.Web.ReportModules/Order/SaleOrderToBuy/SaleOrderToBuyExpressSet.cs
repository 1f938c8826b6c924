/*
 * Edits the SQL expression that derives purchase quantity from sale order quantities, stored as
 * the saleordertobuyqtysql user config. Initialize gives the page the raw expression, a column
 * label list and a readable form. CheckSql validates an expression, and Save stores it and clears
 * the config cache.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using System;
using System.Text.RegularExpressions;

namespace TelriDor.Web.ReportModules.Order.SaleOrderToBuy
{
    /// <summary>
    /// 销售订单转采购订单表达式设置
    /// </summary>
    public class SaleOrderToBuyExpressSet : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            // Comma-separated name=label pairs for the five columns an expression may use.
            string itemsDataSource = "qty=销售订单数量,reachqty=已销售出库数量,backqty=已销售退货数量,buyorderreferqty=已采购订货数量,buybillreachqty=已采购入库数量";
            Context["ItemsDataSource"] = itemsDataSource;
            Context["SaleOrderToBuyQtySql"] = Web.Config.UserConfigSetting.SaleOrderToBuyQtySql;
            // Names containing qty are replaced before qty itself, or reachqty would become reach
            // plus the label. Example: isnull(qty,0)-isnull(reachqty,0) becomes the qty label
            // minus the reachqty label once isnull( and ,0) are stripped.
            var express = Web.Config.UserConfigSetting.SaleOrderToBuyQtySql.Replace("backqty", "已销售退货数量");
            express = express.Replace("buyorderreferqty", "已采购订货数量");
            express = express.Replace("buybillreachqty", "已采购入库数量");
            express = express.Replace("reachqty", "已销售出库数量");
            express = express.Replace("qty", "销售订单数量");
            express = express.Replace("isnull(", "");
            express = express.Replace(",0)", "");
            Context["Express"] = express;
        }
        [WebMethod]
        public int CheckSql(string qtysql) {
            if (qtysql == null || qtysql.Contains("--") || qtysql.Contains("/*")
                || !Regex.IsMatch(qtysql, @"^(?:[\s\d.+\-*/(),]|\b(?:isnull|qty|reachqty|backqty|buyorderreferqty|buybillreachqty)\b)*$", RegexOptions.IgnoreCase))
            {
                return 1;
            }
            using (var dbc = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The expression then runs as a SELECT over an empty temp table with the five
                // NUMERIC(18,4) columns, so bad syntax or unknown names fail and return 1.
                var sql = "CREATE TABLE #tempTable(qty NUMERIC(18,4),reachqty NUMERIC(18,4),backqty NUMERIC(18,4),buyorderreferqty NUMERIC(18,4),buybillreachqty NUMERIC(18,4)) "
                        + "SELECT " + qtysql + " AS qty FROM #tempTable " 
                        + "DROP TABLE #tempTable"
                ;
                try
                {
                    dbc.Execute(sql);
                }
                catch
                {
                    return 1;
                }
                return 0;            
            }
        }
        /// <summary>
        /// Replaces the config row with delete then insert, binding the expression as a parameter;
        /// returns 1 on failure, and clears the cached settings only after success.
        /// </summary>
        [WebMethod]
        public int Save(string qtysql) {
            using (var dbc = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                var sql = "DELETE Sys_UserConfig WHERE LOWER(ConfigName)='saleordertobuyqtysql' "
                         + "INSERT INTO Sys_UserConfig(ConfigName,Value,IsAll)"
                         + "VALUES('saleordertobuyqtysql',@qtysql,'')";
                param.Add("@qtysql", qtysql);
                try
                {
                    dbc.Execute(sql,param);
                }catch
                {
                    return 1;
                }
                Web.Config.UserConfigSetting.InvalidateCache();
                return 0;
            }
        }
    }
}

/*
 * Backs the page where the virtual-stock formula is edited. Initialize publishes the stored SQL
 * expression, the selectable quantity items and a readable copy of the formula. CheckSql test-runs
 * a candidate expression, and Save stores one. Both web methods return 0 for success and 1 for
 * failure. Save clears the config cache, so the next read of UserConfigSetting.VirtualQtySQL sees
 * the new text.
 */
using System;
using System.Web;
using System.Text.RegularExpressions;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using JalviTec.ORM;
using TelriDor.Web.FrameWorks;
using System.Data.SqlClient;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Stocks.VirtualStockStatus.Tree
{
    public class VirtualStockExpressSet : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            // These are comma-separated key=label pairs. There is no entry for borrowqty or
            // lendqty, although the readable formula below translates them.
            string items = "qty=账面库存,rqty=草稿入库,cqty=草稿出库,buyorderqty=已采购订货数量,saleorderqty=已销售订货数量";

            Context["ItemsDataSource"] = items;
            Context["VirtualQtySql"] = UserConfigSetting.VirtualQtySQL;

            // Every name ending in qty is replaced before qty itself. Otherwise "rqty" would turn
            // into "r" followed by the qty label.
            string express = UserConfigSetting.VirtualQtySQL.Replace("borrowqty", "借进");
            express = express.Replace("lendqty", "借出");

            express = express.Replace("buyorderqty", "已采购订货数量");
            express = express.Replace("saleorderqty", "已销售订货数量");
            express = express.Replace("rqty", "草稿入库");
            express = express.Replace("cqty", "草稿出库");
            express = express.Replace("qty", "账面库存");
            // This strips the null wrappers, so "isnull(qty,0)-isnull(cqty,0)" reads as the qty
            // label minus the cqty label. Only lowercase "isnull(" and the exact ",0)" are
            // removed.
            express = express.Replace("isnull(", "");
            express = express.Replace(",0)", "");

            Context["Express"] = express;
        }

        #region 判断sql的合法性
        [WebMethod]
        public int CheckSql(string virtualqtysql)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                if (!Regex.IsMatch(virtualqtysql ?? "", @"^([\s\d.+\-*/(),]|\b(isnull|qty|borrowqty|lendqty|rqty|cqty|buyorderqty|saleorderqty)\b)*$", RegexOptions.IgnoreCase))
                {
                    return 1;
                }
                // Every column is NUMERIC(18,4) and the temp table is empty, so the SELECT only
                // has to compile and bind. Any error, such as an unknown name or unbalanced
                // parentheses, lands in the catch and returns 1.
                string sql = "CREATE TABLE #tempTable(qty NUMERIC(18,4),borrowqty NUMERIC(18,4),lendqty NUMERIC(18,4),rqty NUMERIC(18,4),cqty NUMERIC(18,4),buyorderqty NUMERIC(18,4),saleorderqty NUMERIC(18,4)) ";
                sql += "SELECT " + virtualqtysql + " AS virtualqty FROM #tempTable DROP TABLE #tempTable";
                try
                {
                    db.Execute(sql);
                }
                catch
                {
                    return 1;
                }
                return 0;
            }
        }

        [WebMethod]
        public int Save(string virtualqtysql)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters args = new SqlDbParameters();
                // The delete matches the name case-insensitively, so any earlier row, whatever its
                // spelling, is replaced by a single "VirtualQtySQL" row.
                string sql = "DELETE Sys_UserConfig WHERE LOWER(ConfigName)='virtualqtysql' ";
                sql += "INSERT INTO Sys_UserConfig(ConfigName,Value,IsAll)VALUES('VirtualQtySQL',@virualqtysql,'')";
                args.Add("@virualqtysql", virtualqtysql);
                try
                {
                    db.Execute(sql, args);
                }
                catch
                {
                    return 1;
                }

                UserConfigSetting.InvalidateCache();

                return 0;
            }
        }
        #endregion
    }
}

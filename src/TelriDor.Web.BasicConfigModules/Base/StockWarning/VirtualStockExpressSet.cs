/*
 * Lets a user view, check and save the SQL expression used for virtual stock quantity. Initialize
 * passes the stored expression to the page, along with a readable copy in which each
 * isnull(column,0) term is replaced by a Chinese label. doCheckExpress and doSave both return 0 on
 * success and 1 on failure.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using System;
using System.Text.RegularExpressions;

namespace TelriDor.Web.BasicConfigModules.Base.StockWarning {
    [NeedLogin]
    public class VirtualStockExpressSet : Page {
        public override void Initialize() {
            base.Initialize();
            Context["virtualqtysql"] = UserConfigSetting.VirtualQtySQL;

            string text = UserConfigSetting.VirtualQtySQL;
            text = text.Replace("isnull(qty,0)", "账面库存");
            text = text.Replace("isnull(borrowqty,0)", "借进");
            text = text.Replace("isnull(lendqty,0)", "借出");
            text = text.Replace("isnull(rqty,0)", "草稿入库");
            text = text.Replace("isnull(cqty,0)", "草稿出库");
            text = text.Replace("isnull(buyorderqty,0)", "已采购订货数量");
            text = text.Replace("isnull(saleorderqty,0)", "已销售订货数量");
            Context["text"] = text;
        }

        [WebMethod]
        public object doCheckExpress(string mstr) {
            // Only digits, whitespace, the characters . + - * / ( ) , and the whole words isnull,
            // qty, borrowqty, lendqty, rqty, cqty, buyorderqty and saleorderqty may appear, in any
            // case. Anything else returns 1 without touching the database; for example,
            // qty+lendqty-1 passes while qty;x fails.
            if (!Regex.IsMatch(mstr ?? "", @"^([\s\d.+\-*/(),]|\b(isnull|qty|borrowqty|lendqty|rqty|cqty|buyorderqty|saleorderqty)\b)*$", RegexOptions.IgnoreCase)) {
                return 1;
            }
            using (var db = DbHelper.GetContextDbHelper()) {
                // The expression is tried as a SELECT over an empty temp table holding the seven
                // quantity columns. A syntax or name error throws and yields 1, while a valid
                // expression simply returns no rows.
                string _sql = "CREATE TABLE #tempTable(qty NUMERIC(18,4),borrowqty NUMERIC(18,4),lendqty NUMERIC(18,4),rqty NUMERIC(18,4),cqty NUMERIC(18,4),buyorderqty NUMERIC(18,4),saleorderqty NUMERIC(18,4)) "
                    + "SELECT " + mstr + " AS virtualqty FROM #tempTable DROP TABLE #tempTable";
                try {
                    db.ExecuteScalerSQL(_sql);
                }
                catch {
                    return 1;
                }
                return 0;
            }
        }

        [WebMethod]
        public object doSave(string mstr) {
            using (var db = DbHelper.GetContextDbHelper()) {
                // Single quotes are doubled before the text is placed in the literal, and the
                // config row is matched by name regardless of case.
                string _sql = "update dbo.Sys_Userconfig SET Value = '" + (mstr ?? "").Replace("'", "''") + "' WHERE LOWER(ConfigName)='virtualqtysql' ";
                try {
                    db.ExecuteScalerSQL(_sql);
                }
                catch {
                    return 1;
                }
                return 0;
            }
        }
    }
}

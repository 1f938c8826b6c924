/*
 * Resolves the data that selector pages show. GetBaseInfoAll runs the Web_SearchOneP stored
 * procedure for the "ptype" source in one oversized page, then rejects sentinel or oversized
 * results. GetBaseInfoFullName turns a table name, key column and id into a full name; it routes
 * atype to GetItemsFullanme and checks the table and column with IsSafeIdentifier before
 * concatenating them into SQL. CheckMulCheckVisible tests an id against the set visible to the
 * session operator, and GetLoadUrl looks a bill type up in commonUrls.urlList. Each database call
 * opens its own context from IDbContextFactory and disposes it before returning.
 */
using TelriDor.Web.Config;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using TelriDor.DbConnection;
using System.Data;
using Galbenia;
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CommonModules.Selectors
{
    /// <summary>
    /// 选择器工具类
    /// </summary>
    public class SelectorUtilsService
    {

        /// <summary>
        /// 获取获取选择器基本信息
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        public static DataTable GetBaseInfoAll(IHashObject queryParams)
        {
            // Starts empty and is replaced only by the procedure result inside the using block.
            DataTable dt = new DataTable();
            using (var dbConext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters Parameters = new SqlDbParameters();
                // The source name is fixed to "ptype"; callers cannot choose another one.
                Parameters.Add("@chvDBName", "ptype");
                Parameters.Add("@chvParid", queryParams["parid"]);
                Parameters.Add("@intBillType", queryParams["billtype"]);
                Parameters.Add("@KTypeId", queryParams["kid"]);
                Parameters.Add("@chvBTypeName", queryParams["btypename"]);
                // Math.Ceiling(0.000001M) is 1, so the first page is requested; with a page size
                // of 1000000 that one page holds the whole result.
                Parameters.Add("@intPageNo", Math.Ceiling(0.000001M));
                Parameters.Add("@intPageSize", 1000000);
                Parameters.Add("@chvOperatorID", UserInfoSetting.UserTypeID);
                Parameters.Add("@chvBillDate", queryParams["billdate"]);
                Parameters.Add("@chvETypeName", queryParams["etypename"]);
                Parameters.Add("@chvVipCardCode", queryParams["vipcardcode"]);
                Parameters.Add("@inorout", 0);
                Parameters.Add("@intInOrOut", queryParams["inorout"]);
                // These keys fall back to an empty string when missing, unlike the keys above,
                // which are read with the plain indexer.
                Parameters.Add("@chvusercode", queryParams.GetValue<string>("usercode", ""));
                Parameters.Add("@chvfullname", queryParams.GetValue<string>("fullname", ""));
                Parameters.Add("@chventrycode", queryParams.GetValue<string>("entrycode", ""));
                Parameters.Add("@chvdwgno", queryParams.GetValue<string>("dwgno", ""));
                Parameters.Add("@chvarea", queryParams.GetValue<string>("area", ""));
                Parameters.Add("@chvtype", queryParams.GetValue<string>("type", ""));
                Parameters.Add("@chvgeneraltype", queryParams.GetValue<string>("generaltype", ""));
                Parameters.Add("@chvgeneraldwgno", queryParams.GetValue<string>("generaldwgno", ""));
                Parameters.Add("@chvSTypeid", queryParams.GetValue<string>("sid", ""));
                Parameters.Add("@ifType", 1);
                Parameters.Add("@intRowCount", 0);
                Parameters.Add("@cargokid2", queryParams.GetValue<string>("cargoktypeid", ""));
                Parameters.Add("@cargoid", queryParams.GetValue<string>("cargoid", ""));
                // Sent as 1 or 0 according to the mngcargospace user setting.
                Parameters.Add("@usecargo", (UserConfigSetting.mngcargospace ? 1 : 0));
                dt = dbConext.QueryDataTable("Web_SearchOneP", Parameters, commandType: CommandType.StoredProcedure);
            }
            // The procedure reports a missing or invalid store through a first row whose usercode
            // is "inefficacy"; that row is turned into an exception.
            if (dt.Rows.Count > 0 && Convert.ToString(dt.Rows[0]["usercode"]) == "inefficacy")
            {
                throw new Exception("您没有指定仓库 或 指定的仓库无效！");
            }
            // The limit is checked after the full result has been loaded: 501 rows throw, while
            // 500 are returned.
            if (dt.Rows.Count > 500)
            {
                throw new Exception("数量不能大于500！");
            }
            return dt;
        }

        /// <summary>
        /// 选择器输入框辅助显示 供选择器前端页面完全模糊匹配编码后直接加载
        /// </summary>
        /// <param name="dbName">数据库表名</param>
        /// <param name="TypeId">ID</param>
        /// <param name="columnName">TypeID所属表中列名</param>
        /// <param name="id">pTypeID</param>
        /// <returns></returns>
        public static string GetBaseInfoFullName(string dbName, string TypeId, string columnName, int id)
        {
            // These three names share one table, so they are mapped to bas_btype before any later
            // check sees dbName.
            if (dbName == "kbtype" || dbName == "gbtype" || dbName == "jsbtype")
            {
                dbName = "bas_btype";
            }
            // Fixed labels for reserved ids are returned without a query; these comparisons are
            // case-sensitive.
            if (dbName == "bas_stock" && TypeId == "10000")
            {
                return "代销仓库";
            }
            if (dbName == "department" && TypeId == "99999")
            {
                return "其他部门";
            }
            // For atype the lookup matches TypeId against ac_items, and columnName and id are
            // ignored.
            if (dbName == "atype")
            {
                return SelectorUtilsService.GetItemsFullanme(TypeId);
            }
            // Table and column names cannot be sent as parameters, so they are checked before
            // concatenation; a failing name yields an empty string rather than an exception.
            if (!IsSafeIdentifier(dbName) || !IsSafeIdentifier(columnName))
            {
                return "";
            }
            using (var dbConext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters Parameters = new SqlDbParameters();
                Parameters.Add("@id", id);
                // Example: ("kbtype", "5", "typeid", 5) runs "select usercode, fullname from
                // bas_btype where typeid = @id" with @id = 5.
                DataRow row = dbConext.ExecuteFirstRowSQL("select usercode, fullname from " + dbName + " where " + columnName + " = @id", Parameters);
                if (row != null)
                {
                    // The admin employee record and the 总部 record of bas_stype are shown with
                    // group labels instead of their own names.
                    if (dbName.ToLowerEquals("bas_employee") && row["usercode"].ToString() == "admin")
                    {
                        return "全部经手人";
                    }
                    if (row["fullname"].ToString() == "总部" && dbName.ToLower() == "bas_stype")
                    {
                        return "所辖分支机构";
                    }
                    return row["fullname"].ToString();
                }
                // No matching row gives an empty string.
                return "";
            }
        }

        private static bool IsSafeIdentifier(string name)
        {
            // Accepts only ASCII letters, digits, underscore and dot, so "dbo.bas_ptype" passes
            // while "bas ptype" and "bas-ptype" fail; null or empty fails as well.
            return !string.IsNullOrEmpty(name) && Regex.IsMatch(name, @"^[A-Za-z0-9_\.]+$");
        }

        private static string GetItemsFullanme(string TypeId)
        {
            DataRow detailRow = null;
            // The length of TypeId picks the column: "00001" (five characters) is matched on
            // ntypeid and "12" on nid. TypeId must be non-null, because Length is read directly.
            if (TypeId.Length > 4)
            {
                using (var dbConext = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters Parameters = new SqlDbParameters();
                    Parameters.Add("@TypeId", TypeId);
                    detailRow = dbConext.ExecuteFirstRowSQL("select Top 1 fullname  from ac_items where  ntypeid = @TypeId ", Parameters);
                }
            }
            else
            {
                using (var dbConext = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters Parameters = new SqlDbParameters();
                    Parameters.Add("@TypeId", TypeId);
                    detailRow = dbConext.ExecuteFirstRowSQL("select Top 1 fullname  from ac_items where  nid = @TypeId ", Parameters);
                }
            }
            // No row in ac_items gives an empty string.
            if (detailRow == null)
            {
                return "";
            }
            return detailRow["fullname"].ToString();
        }

        /// <summary>
        /// 检测多选框ID是否有效
        /// </summary>
        /// <param name="ptypeid"></param>
        /// <returns></returns>
        public static bool CheckMulCheckVisible(string ptypeid)
        {
            // True only when the id is among the rows F_GetManDetailPtype returns for the
            // session's EID.
            string sql = @"SELECT 1 FROM F_GetManDetailPtype(@OperatorID) WHERE TypeId = @ptypeid";
            using (var dbConext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters Parameters = new SqlDbParameters();
                Parameters.Add("@OperatorID", SessionManager.EID);
                Parameters.Add("@ptypeid", ptypeid);
                var dt = dbConext.QueryDataTable(sql, Parameters);
                return (dt != null && dt.Rows.Count > 0);
            }
        }

        /// <summary>
        /// 获取单据URL
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        public static BillLoadUrl GetLoadUrl(int billtype)
        {
            // Linear scan in which the first entry added for the bill type wins; the default value
            // is returned when none matches.
            return commonUrls.urlList.FirstOrDefault(u => u.BillType == billtype);
        }
    }
}

/*
 * Collects static helpers for base data records. Each helper opens its own database context from
 * the IoC factory, except ExistsUserCode and ExistsFullName, which run on a context the caller
 * passes in. Tree, path, parent-path and search data come from stored procedures or a scalar
 * function. The existence and duplicate checks build SQL text whose table names come from
 * QuoteTableName or from XTypeToString's fixed mapping. XTypeToString uses CheckError to reject
 * unmapped types, which makes the duplicate checks throw for those types too. Several methods read
 * the current user from the session or user settings instead of taking it as a parameter.
 */
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using JalviTec.ORM;
using JalviTec.Standard.Extensions;

namespace TelriDor.Web.BasicConfigModules.Base.Common
{
    /// <summary>
    /// 存储基础资料一些公共方法.
    /// </summary>
    public class BaseUtils
    {

        /// <summary>
        /// 获取基础资料的树数据.
        /// </summary>
        /// <param name="parid">父ID.</param>
        /// <param name="dbname">基础资料表名.</param>
        /// <param name="OrderLimit">分区长度.</param>
        /// <returns>返回DataTable.</returns>
        public static DataTable GetTreeViewData(string parid, string dbname, int OrderLimit = 0)
        {
            // The context is disposed when the using block ends, and the DataTable filled by
            // QueryDataTable is returned as the procedure produced it.
            using (var dbCtx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var sp = new SqlDbParameters();
                // The operator argument is the session's EID, so the tree is loaded for the
                // current session rather than for a caller-supplied operator. OrderLimit is 0 when
                // omitted.
                sp.Add("@operaterid", SessionManager.EID);
                sp.Add("@parid", parid);
                sp.Add("@dbname", dbname);
                sp.Add("@OrderLimit", OrderLimit);
                var dt = dbCtx.QueryDataTable("Web_GetTreeViewData", sp, null, null, CommandType.StoredProcedure);
                return dt;
            }

        }

        /// <summary>
        /// 获取子路径Path.
        /// </summary>
        /// <param name="nParid">父Parid.</param>
        /// <returns>返回路径Path.</returns>
        public static string GetPathstring(string nParid)
        {
            var sqlStr = "select dbo.F_GetItemsPath(@parid) ";
            using (var dbCtx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var sp = new SqlDbParameters();
                sp.Add("@parid", nParid);
                // The scalar function's value is the first column of the single result row,
                // returned as text.
                var ret = dbCtx.ExecuteFirstRowSQL(sqlStr, sp);
                return ret[0].ToString();
            }

        }

        /// <summary>
        /// 获得子级基础资料的类型路径.
        /// </summary>
        /// <param name="typeid">TypeID.</param>
        /// <param name="tablename">表名.</param>
        /// <returns>返回类型路径集合.</returns>
        public static IHashObjectList GetSubLeafs(string typeid, string tablename)
        {
            using (var dbCtx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var sp = new SqlDbParameters();
                sp.Add("@TypeID", typeid);
                // Prefix match: every typeid that starts with the given one is returned, including
                // the given typeid itself, with the longest values first. For 'AB', the rows 'AB',
                // 'ABC' and 'ABCD' come back as 'ABCD', 'ABC', 'AB'. The table name is
                // bracket-quoted, while the typeid goes in as a parameter.
                return dbCtx.Select("SELECT typeid  FROM " + QuoteTableName(tablename) + " WHERE typeid like @TypeID+'%'  ORDER BY LEN(typeId) DESC ", sp);
            }
        }

        /// <summary>
        /// 获得基础资料左边框展开或者收缩.
        /// </summary>
        /// <param name="dbname">表名.</param>
        /// <returns>返回布尔值.</returns>
        public static bool GetTreeIsShow(string dbname)
        {
            using (var dbCtx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var sp = new SqlDbParameters();
                var sbSql = "SELECT isexpand FROM Bas_InfoTreeExpand WHERE BaseInfoName=@baseinfoname AND ETypeid=@etypeid";
                sp.Add("@baseinfoname", dbname);
                sp.Add("@etypeid", UserInfoSetting.UserTypeID);
                var data = dbCtx.SelectFirstRow(sbSql, sp);
                // When no row is stored for this table and the current user type, the tree shows
                // by default.
                if (data == null || data.Count == 0)
                {
                    return true;
                }
                else
                {
                    // The stored isexpand flag is inverted: a stored true yields false, and a
                    // stored false yields true.
                    return !data.GetValue<bool>("isexpand");
                }
            }
        }

        /// <summary>
        /// 通过typeid获取父类的路径.
        /// </summary>
        /// <param name="typeId">typeId.</param>
        /// <param name="flag">基础资料类型.</param>
        /// <returns>返回路径.</returns>
        public static string GetParentPath(string typeId, BaseTypeOfDeleteBaseInfo flag)
        {
            using (var dbCtx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var sp = new SqlDbParameters();
                // The operator argument here is the current user type ID, not the session EID that
                // GetTreeViewData uses.
                sp.Add("operaterid", UserInfoSetting.UserTypeID);
                sp.Add("typeid", typeId);
                sp.Add("flag", flag);
                var dt = dbCtx.QueryDataTable("Web_GetParentPath", sp, null, null, CommandType.StoredProcedure);
                // Only the first row's path is used; an empty result falls through to the null
                // return.
                if (dt.Rows.Count > 0)
                {
                    return Convert.ToString(dt.Rows[0]["path"]);
                }
            }
            return null;
        }

        /// <summary>
        /// 检查基础资料是否存在.
        /// </summary>
        /// <param name="dbname">表名.</param>
        /// <param name="typeId">TypeId.</param>
        /// <returns>返回布尔值.</returns>
        public static bool BaseInfoNotExist(string dbname, string typeId)
        {
            using (var dbCtx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var sp = new SqlDbParameters();
                sp.Add("@typeid", typeId);
                // Returns true when the lookup finds no row, that is, when the typeid is absent
                // from the quoted table.
                return dbCtx.ExecuteFirstRowSQL(
                                string.Format(
                                                "select typeid from {0}  where typeid =@typeid",
                                                QuoteTableName(dbname)
                    ),
                                sp
          ) == null;
            }
        }

        /// <summary>
        /// 检测用户（员工）编号是否已存在.
        /// </summary>
        /// <param name="db">IDbContext接口.</param>
        /// <param name="type">基础资料类型.</param>
        /// <param name="typeId">基础资料ID.</param>
        /// <param name="userCode">用户编号.</param>
        /// <returns>返回已存的基础资料名称.</returns>
        public static string ExistsUserCode(IDbContext db, BaseTypeOfDeleteBaseInfo type, string typeId, object userCode)
        {
            var sd = new SqlDbParameters();
            // A non-empty typeId marks an edit, so the check skips that record and does not report
            // it as its own duplicate. An empty or null typeId checks every row.
            if (!string.IsNullOrEmpty(typeId))
            {
                sd.Add("@typeId", typeId);
            }
            sd.Add("@userCode", userCode);
            var sql = "";
            if (!string.IsNullOrEmpty(typeId))
            {
                // The table name comes from XTypeToString, so an unmapped type throws before any
                // query runs.
                sql = "select fullname from " + XTypeToString(type) + " where userCode= @userCode and typeId <> @typeId";
            }
            else
            {
                sql = "select fullname from " + XTypeToString(type) + " where userCode= @userCode";
            }
            // Only the first matching row is read. For example, saving user code 'E01' on record X
            // while record Y already holds 'E01' returns Y's fullname.
            var m = db.SelectFirstRow(sql, sd);

            // An empty string means no conflict; this includes the case where the matching row has
            // a null fullname.
            if (m == null || m["fullname"] == null)
            {
                return "";
            }
            else
            {
                return m["fullname"].ToString();
            }
        }

        /// <summary>
        /// 判断名称是否已存在.
        /// </summary>
        /// <param name="db">IDbContext接口.</param>
        /// <param name="type">基础资料类型.</param>
        /// <param name="typeId">基础资料ID.</param>
        /// <param name="fullname">基础资料名称.</param>
        /// <returns>返回已存在的基础资料名称.</returns>
        public static string ExistsFullName(IDbContext db, BaseTypeOfDeleteBaseInfo type, string typeId, object fullname)
        {
            var sd = new SqlDbParameters();
            if (!string.IsNullOrEmpty(typeId))
            {
                sd.Add("@typeId", typeId);
            }
            var sql = "";
            if (!string.IsNullOrEmpty(typeId))
            {
                sql = "select fullname from " + XTypeToString(type) + " where fullname= @fullname and typeId <> @typeId";
            }
            else
            {
                sql = "select fullname from " + XTypeToString(type) + " where fullname= @fullname ";
            }

            // Added after the SQL text is chosen, but both variants reference @fullname, so this
            // parameter is needed either way.
            sd.Add("@fullname", fullname);
            var m = db.SelectFirstRow(sql, sd);
            if (m == null || m["fullname"] == null)
            {
                return "";
            }
            else
            {
                return m["fullname"].ToString();
            }
        }

        /// <summary>
        /// 检查错误.
        /// </summary>
        /// <param name="cond">条件,条件为true则抛出异常.</param>
        /// <param name="msg">抛出的自定义消息.</param>
        /// <param name="args">格式化参数.</param>
        public static void CheckError(bool cond, string msg, params object[] args)
        {
            // msg is a composite format string filled with args, so literal braces in it must be
            // doubled. A full-width exclamation mark is appended to the thrown message.
            if (cond)
            {
                throw new System.Exception("" + String.Format(msg, args) + "！");
            }
        }

        /// <summary>
        /// 搜索基础资料.
        /// </summary>
        /// <param name="queryparams">查询条件.</param>
        /// <returns>返回搜索基础资料结果.</returns>
        public static DataTable SearchBase(IHashObject queryparams)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var result = new DataTable();
                var sql = new SqlDbParameters();

                sql.Add("@EID", queryparams["EID"]);
                sql.Add("@Mode", queryparams["Mode"]);
                sql.Add("@UserCode", queryparams["UserCode"]);
                sql.Add("@FullName", queryparams["FullName"]);
                sql.Add("@KtypeID", queryparams["KTypeID"]);
                sql.Add("@ParID", queryparams["ParID"]); //itemsType: -2 未选择 -1 全部项目组 其他 当前及下级
                sql.Add("@ifdeleted", queryparams["ifdeleted"]);
                sql.Add("@FiltVal", queryparams["FiltVal"]);
                sql.Add("@BarCode", queryparams["BarCode"]);
                sql.Add("@StartDate", queryparams["StartDate"]);
                sql.Add("@EndDate", queryparams["EndDate"]);
                // ShowPath is optional. A missing key passes false, while a present value goes
                // through Convert.ToBoolean, so 'true' or 1 converts and an unconvertible value
                // throws.
                sql.Add("@showpath", queryparams.Keys.Contains("ShowPath") ? Convert.ToBoolean(queryparams["ShowPath"]) : false); //搜索（true不拼FullNamePath，false拼FullNamePath）
                // Paging is fixed to the first page with size 999999, so callers cannot request
                // another page through this method.
                sql.Add("@pageno", 1);//页码
                sql.Add("@pagecount", 999999);//页数
                sql.Add("@pagesize", 999999);//每页记录数
                sql.Add("@PageNumber", 0);//当前页
                sql.Add("@PageNumberCount", 0);//总页数
                sql.Add("@PageRows", 0);//总记录数

                // Unlike the indexer reads above, parentname is read through GetValue as a string.
                sql.Add("@parentname", queryparams.GetValue<string>("parentname"));

                sql.Add("@rootURL", WebUtils.AppRootPath);
                sql.Add("@AccountID", SessionManager.AccountId());  //查询提示按AccountID

                result = db.QueryDataTable("Web_SearchBase", sql, null, null, CommandType.StoredProcedure);

                return result;
            }
        }

        /// <summary>
        /// 获取基础资料的表名.
        /// </summary>
        /// <param name="xtype">BaseTypeOfDeleteBaseInfo对应的表名.</param>
        /// <returns>返回表名.</returns>
        public static string XTypeToString(BaseTypeOfDeleteBaseInfo xtype)
        {
            // Each supported enum value maps to a fixed table name string, which callers splice
            // into SQL without further quoting.
            if (xtype == BaseTypeOfDeleteBaseInfo.Bas_AreaType)
            {
                return "Bas_AreaType";
            }
            if (xtype == BaseTypeOfDeleteBaseInfo.Department)
            {
                return "Bas_Department";
            }
            if (xtype == BaseTypeOfDeleteBaseInfo.Ptype)
            {
                return "Bas_Ptype";
            }
            if (xtype == BaseTypeOfDeleteBaseInfo.Atype)
            {
                return "Bas_AreaType";
            }
            if (xtype == BaseTypeOfDeleteBaseInfo.Employee)
            {
                return "Bas_Employee";
            }
            if (xtype == BaseTypeOfDeleteBaseInfo.Stock)
            {
                return "Bas_Stock";
            }
            if (xtype == BaseTypeOfDeleteBaseInfo.Btype)
            {
                return "Bas_Btype";
            }
            if (xtype == BaseTypeOfDeleteBaseInfo.Ltype)
            {
                return "Ltype";
            }
            if (xtype == BaseTypeOfDeleteBaseInfo.Stype)
            {
                return "Bas_SType";
            }
            if (xtype == BaseTypeOfDeleteBaseInfo.Ac_CashMoneyItems)
            {
                return "Ac_CashMoneyItems";
            }
            // CheckError with true always throws, so an unmapped value ends in an exception and
            // the empty-string return is never reached.
            CheckError(true, "SysErr:未定义的XType!");
            return "";
        }

        /// <summary>
        /// Bracket-quotes each dot-separated part and doubles any closing bracket inside it, so
        /// 'dbo.Bas_Stock' becomes '[dbo].[Bas_Stock]' and 'a]b' becomes '[a]]b]'.
        /// </summary>
        private static string QuoteTableName(string name)
        {
            var parts = name.Split('.');
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i] = "[" + parts[i].Replace("]", "]]") + "]";
            }
            return string.Join(".", parts);
        }

    }
}

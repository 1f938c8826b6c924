/*
 * Supplies search results for a paged list from the stored procedure Web_SearchPtypeBase, and lets
 * a caller move from one row to its neighbours. SetQueryParams copies incoming search values into
 * the inherited queryParams, and RedisQueryDBInfo turns them, plus session and configuration
 * values, into the stored-procedure call for the base class to run. GetRangeExecute either defers
 * to the base class's Redis path, or finds a row by pid in the cached DataTable and returns the
 * rows before and after it, plus the first and last rows. The four row helpers return an empty
 * HashObject at the edges, while GetRangeExecute returns null when it cannot locate a row.
 */
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.Ptype.PageRefrences;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using DbType = System.Data.DbType;
using System.Web;

namespace TelriDor.Web.BasicConfigModules.Base.Ptype.DataSources
{
    /// <summary>
    /// PTypeLine数据源
    /// </summary>
    [Serializable]
    public class PTypeLinePagerDataSource : RedisPagerDataSource<PTypeLinePageParams>
    {
        /// <summary>
        /// Passes the parameters and false to the base constructor; the methods below read the
        /// current search values from the inherited queryParams.
        /// </summary>
        public PTypeLinePagerDataSource(PTypeLinePageParams queryParams)
            : base(queryParams, false)
        {
        }

        public void SetPreNext(int rownum, int stopuse, ref int prepid, ref int nextpid, ref int firstpid, ref int lastpid)
        {
            // The using block disposes the created context when the block ends.
            using (IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                DataTable dt = new DataTable();
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@OperateID", SessionManager.EID);
                param.Add("@UserCode", HttpUtility.UrlDecode(queryParams.UserCode.AsEmptyIfNull()));
                param.Add("@FullName", HttpUtility.UrlDecode(queryParams.FullName.AsEmptyIfNull()));
                param.Add("@parentname", queryParams.ParentName.AsEmptyIfNull());
                param.Add("@Deleted", 1);
                param.Add("@entrycode", queryParams.EntryCode.AsEmptyIfNull());
                param.Add("@ParID", queryParams.ParId.AsEmptyIfNull());
                param.Add("@standard", queryParams.Standard.AsEmptyIfNull());
                param.Add("@type", queryParams.Type.AsEmptyIfNull());
                param.Add("@name", HttpUtility.UrlDecode(queryParams.Name.AsEmptyIfNull()));
                param.Add("@pycode", HttpUtility.UrlDecode(queryParams.PyCode.AsEmptyIfNull()));
                param.Add("@VpathVisible", (queryParams.ShowPath) ? 1 : 0);
                param.Add("@StopBuy", queryParams.StopBuy);
                // Uses the caller's stopuse rather than queryParams.StopUse, so the same search
                // can be run with a different stop-use setting.
                param.Add("@StopUse", stopuse);
                param.Add("@IsOutBuy", queryParams.IsOutBuy);
                param.Add("@IsSelfMade", queryParams.IsSelfMade);
                param.Add("@IsSubcontract", queryParams.IsSubcontract);
                param.Add("@Area", queryParams.Area.AsEmptyIfNull());
                param.Add("@BrandTypeidS", queryParams.BrandTypeid.AsEmptyIfNull());
                param.Add("@BtypeIDs", queryParams.Btypeid.AsEmptyIfNull());
                param.Add("@rootURL", WebUtils.AppRootPath);
                param.Add("@AccountID", SessionManager.AccountId());
                param.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());
                param.Add("@ifUseDoubleUnit", UserConfigSetting.DoubleUnit);
                param.Add("@PQTypes", queryParams.PQTypes.AsEmptyIfNull());
            }
        }

        /// <summary>
        /// 兼容数据源的参数
        /// </summary>
        /// <param name="argument"></param>
        public override void SetQueryParams(PTypeLinePageParams argument)
        {
            // UserCode, FullName, Path, Name and PyCode are URL-decoded as they are stored, and
            // RedisQueryDBInfo passes them through UrlDecode again. Fields not copied here, such
            // as ParId, Filter, IsService, PcTypeid and KID, keep whatever values queryParams
            // already held.
            queryParams.Area = argument.Area;
            queryParams.UserCode = HttpUtility.UrlDecode(argument.UserCode);
            queryParams.FullName = HttpUtility.UrlDecode(argument.FullName);
            queryParams.Path = HttpUtility.UrlDecode(argument.Path);
            queryParams.ParentName = argument.ParentName;
            queryParams.EntryCode = argument.EntryCode;
            queryParams.Standard = argument.Standard;
            queryParams.Type = argument.Type;
            queryParams.Name = HttpUtility.UrlDecode(argument.Name);
            queryParams.PyCode = HttpUtility.UrlDecode(argument.PyCode);
            queryParams.ShowPath = argument.ShowPath;
            queryParams.StopBuy = argument.StopBuy;
            queryParams.StopUse = argument.StopUse;
            queryParams.BrandTypeid = argument.BrandTypeid;
            queryParams.Btypeid = argument.Btypeid;
            queryParams.OrderBy = argument.OrderBy;
            queryParams.IsOutBuy = argument.IsOutBuy;
            queryParams.IsSelfMade = argument.IsSelfMade;
            queryParams.IsSubcontract = argument.IsSubcontract;
        }


        #region 流程：通过当前编号ID获取上一个下一个ID或通过第一个最后一个ID传出
        /// <summary>
        /// 通过整个rows集合和当前行号取下一个ID
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="now"></param>
        public IHashObject GetNextID(DataRowCollection rows, int now)
        {
            // Returns the row at now + 1, or an empty HashObject if now is negative or already the
            // last index; with 5 rows, now = 2 gives row 3 and now = 4 gives an empty object.
            if (now < 0) return new HashObject();
            if (now + 1 <= rows.Count - 1)
            {
                return DbHelper.DataRowToObject(rows[now + 1]);
            }
            else
            {
                return new HashObject();
            }
        }
        /// <summary>
        /// 通过整个rows集合和当前行号取上一个ID
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="nowIndex"></param>
        public IHashObject GetPreID(DataRowCollection rows, int nowIndex)
        {
            // Index 0 or below has no previous row, so an empty HashObject is returned; with 5
            // rows, nowIndex = 3 gives row 2, and nowIndex = 10 fails the bound check and also
            // gives an empty object.
            if (nowIndex < 0 || nowIndex - 1 < 0) return new HashObject();
            if (nowIndex - 1 <= rows.Count - 1)
            {
                return DbHelper.DataRowToObject(rows[nowIndex - 1]);
            }
            else
            {
                return new HashObject();
            }
        }
        /// <summary>
        /// 通过整个rows集合取第一个ID
        /// </summary>
        /// <param name="rows"></param>
        public IHashObject GetFirstID(DataRowCollection rows)
        {
            // An empty collection yields an empty HashObject instead of throwing on rows[0].
            if (rows.Count <= 0) return new HashObject();
            return DbHelper.DataRowToObject(rows[0]);
        }

        /// <summary>
        /// 通过整个rows集合取最后一个ID
        /// </summary>
        /// <param name="rows"></param>
        public IHashObject GetLastID(DataRowCollection rows)
        {
            // The same empty-collection guard applies; otherwise the row at Count - 1 is
            // converted.
            if (rows.Count <= 0) return new HashObject();
            var index = rows.Count - 1;
            return DbHelper.DataRowToObject(rows[index]);
        }
        #endregion


        /// <summary>
        /// Returns true regardless of the query parameters, telling the base class that the Redis
        /// path is enabled for this source.
        /// </summary>
        protected override bool RedisDataSourceEnable()
        {
            return true;
        }

        protected override DBQueryEntity RedisQueryDBInfo()
        {
            var param = new SqlDbParameters();
            param.Add("@OperateID", SessionManager.EID);
            param.Add("@UserCode", HttpUtility.UrlDecode(queryParams.UserCode.AsEmptyIfNull()));
            param.Add("@FullName", HttpUtility.UrlDecode(queryParams.FullName.AsEmptyIfNull()));
            param.Add("@Filter", HttpUtility.UrlDecode(queryParams.Filter.AsEmptyIfNull()));
            param.Add("@parentname", queryParams.ParentName.AsEmptyIfNull());
            param.Add("@Deleted", 1);
            param.Add("@entrycode", queryParams.EntryCode.AsEmptyIfNull());
            param.Add("@ParID", queryParams.ParId.AsEmptyIfNull());
            param.Add("@standard", queryParams.Standard.AsEmptyIfNull());
            param.Add("@type", queryParams.Type.AsEmptyIfNull());
            param.Add("@name", HttpUtility.UrlDecode(queryParams.Name.AsEmptyIfNull()));
            param.Add("@pycode", HttpUtility.UrlDecode(queryParams.PyCode.AsEmptyIfNull()));
            param.Add("@VpathVisible", (queryParams.ShowPath) ? 1 : 0);
            param.Add("@StopBuy", queryParams.StopBuy);
            param.Add("@StopUse", queryParams.StopUse);
            param.Add("@IsService", queryParams.IsService);
            param.Add("@IsOutBuy", queryParams.IsOutBuy);
            param.Add("@IsSelfMade", queryParams.IsSelfMade);
            param.Add("@IsSubcontract", queryParams.IsSubcontract);
            param.Add("@Area", queryParams.Area.AsEmptyIfNull());
            param.Add("@BrandTypeidS", queryParams.BrandTypeid.AsEmptyIfNull());
            param.Add("@BtypeIDs", queryParams.Btypeid.AsEmptyIfNull());
            param.Add("@rootURL", WebUtils.AppRootPath);
            param.Add("@AccountID", SessionManager.AccountId());
            param.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());
            param.Add("@ifUseDoubleUnit", UserConfigSetting.DoubleUnit);
            param.Add("@CategoryTypes", queryParams.PcTypeid.AsEmptyIfNull());
            param.Add("@IsEncode", queryParams.IsEncode);
            param.Add("@IsBrand", queryParams.IsBrand);
            param.Add("@IsCategory", queryParams.IsCategory);
            param.Add("@IsBom", queryParams.IsBom);
            param.Add("@KID", queryParams.KID);
            param.Add("@WID", queryParams.WID);
            param.Add("@path", HttpUtility.UrlDecode(queryParams.Path.AsEmptyIfNull()));
            param.Add("@CustomCondition", queryParams.CustomCondition.AsEmptyIfNull());
            param.Add("@PQTypes", queryParams.PQTypes.AsEmptyIfNull());

            //回传参数
            param.Add("@intRowCount", 0,
              DbType.Int32,
              ParameterDirection.Output);
            // The Int32 output parameter @intRowCount starts at 0 and is filled by the procedure.
            // The entity runs Web_SearchPtypeBase as a stored procedure on the current session's
            // connection string.
            return new DBQueryEntity()
            {
                ConnnectionString = ConnectionUtils.GetSessionConnectionString,
                SqlCommandType = CommandType.StoredProcedure,
                Parameters = param,
                Sql = "Web_SearchPtypeBase"
            };
        }

        /// <summary>
        /// Names the key column, which GetRangeExecute matches as PID when looking a row up in the
        /// cached table.
        /// </summary>
        public override string PrimaryKey()
        {
            return "pid";
        }

        /// <summary>
        /// currRowScore is only forwarded on the Redis branch; the non-Redis branch finds the
        /// position by looking up PrimaryKeyID.
        /// </summary>
        protected override DataSourceRange GetRangeExecute(bool useRedis, int currRowScore, int PrimaryKeyID = -1)
        {
            if (useRedis == true)
            {
                return base.GetRangeExecute(useRedis, currRowScore, PrimaryKeyID);
            }
            else
            {
                // The default of -1 means no key was supplied, so there is nothing to look up and
                // null is returned.
                if (PrimaryKeyID < 0) return null;
                // A missing cache also yields null rather than an empty range.
                var cachedDatatable = this.QueryCache();
                if (cachedDatatable == null) return null;
                // The key is matched as a quoted literal in a DataTable.Select filter; if several
                // rows share the key, only the first match is used.
                var findRows = cachedDatatable.Select("PID='" + PrimaryKeyID + "'");
                if (findRows.Length == 0) return null;
                // Example: cached PIDs 10, 20, 30, 40 with PrimaryKeyID 30 give nowIndex 2,
                // previous PID 20, next PID 40, first PID 10 and last PID 40. With PrimaryKeyID
                // 40, NextRow is an empty HashObject.
                var nowIndex = cachedDatatable.Rows.IndexOf(findRows[0]);
                return new DataSourceRange()
                {
                    PreviousRow = GetPreID(cachedDatatable.Rows, nowIndex),
                    NextRow = GetNextID(cachedDatatable.Rows, nowIndex),
                    FirstRow = GetFirstID(cachedDatatable.Rows),
                    LastRow = GetLastID(cachedDatatable.Rows)
                };
            }
        }

    }
}

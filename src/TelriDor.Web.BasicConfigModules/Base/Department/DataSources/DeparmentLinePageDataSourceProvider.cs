/*
 * Supplies the department line page with rows from the shared base-info search, and offers helpers
 * that step through those rows by their DID values. Query packs the session EID, the department
 * search mode and the page filters into a HashObject and hands it to BaseUtils.SearchBase.
 * SetQueryParams clears the cache provider before copying new filters. The four ID helpers scan a
 * DataRowCollection, skip rows whose DID is empty and return -1 when no row qualifies.
 */
using TelriDor.Web.BasicConfigModules.Base.Common;
using Galbenia.Web.Script;
using System;
using TelriDor.Web.Core.DataProviderQuery;
using System.Data;
using System.Web;
using JalviTec.Standard;
using TelriDor.Web.BasicConfigModules.Base.Department.PageRefrences;
using TelriDor.DbConnection;

namespace TelriDor.Web.BasicConfigModules.Base.Department.DataSources
{
    [Serializable]
    public class DeparmentLinePageDataSourceProvider : MemoryDataProviderBase<DepartmentLinePageParams>
    {
        public DeparmentLinePageDataSourceProvider(DepartmentLinePageParams pageparams)
            : base(ConnectionUtils.GetSessionConnectionString, pageparams, false)
        {
        }
        /// <summary> 
        /// 获取所有划型数据 
        /// </summary> 
        /// <returns></returns> 
        protected override DataTable Query()
        {
            HashObject ts = new HashObject();
            ts["EID"] = SessionManager.EID;
            ts["Mode"] = BaseTypeOfSearch.DeptType;
            ts["UserCode"] = queryParams.UserCode;
            ts["FullName"] = queryParams.FullName;
            ts["Comment"] = queryParams.Comment;
            ts["KTypeID"] = "00000";
            // An empty or null ParId falls back to "00000", the same default the params class
            // sets.
            ts["ParID"] = (queryParams.ParId == "" || queryParams.ParId == null ? "00000" : queryParams.ParId);
            ts["ifdeleted"] = queryParams.IsDeleted;
            // FiltVal, BarCode and the date range are always sent as empty strings from this page.
            ts["FiltVal"] = "";
            ts["BarCode"] = "";
            ts["StartDate"] = "";
            ts["EndDate"] = "";
            ts["ShowPath"] = queryParams.ShowPath;
            return BaseUtils.SearchBase(ts);
        }
        # region 重载URL参数
        public override void SetQueryParams(DepartmentLinePageParams argument)
        {
            // The cache is cleared before the new filters are stored. Only IsDeleted, UserCode and
            // FullName are copied, so ParId, Comment and ShowPath keep their earlier values.
            Settings.CacheProvider.ClearAll();
            queryParams.IsDeleted = argument.IsDeleted;
            queryParams.UserCode = argument.UserCode;
            queryParams.FullName = argument.FullName;
        }
        #endregion
        # region 根据条件条件查询部门的next，pre，first，last ID
        /// <summary>
        /// Walks forward from index now and returns the first non-empty DID after it. Example: with
        /// DIDs "5", "", "9" and now = 0, row 1 is skipped and 9 is returned; when now is the last
        /// index the loop never runs and -1 is returned.
        /// </summary>
        public int GetNextID(DataRowCollection rows, int now)
        {
            for (; now < rows.Count - 1; now++)
            {
                if (!string.IsNullOrEmpty(rows[now + 1]["DID"].ToString()))
                {
                    return int.Parse(rows[now + 1]["DID"].ToString());
                }
            }
            return -1;
        }
        /// <summary>
        /// Mirror of GetNextID going backwards: with the same rows and now = 2 it skips row 1 and
        /// returns 5, while now = 0 gives -1.
        /// </summary>
        public int GetPreID(DataRowCollection rows, int now)
        {
            for (; now > 0; now--)
            {
                if (!string.IsNullOrEmpty(rows[now - 1]["DID"].ToString()))
                {
                    return int.Parse(rows[now - 1]["DID"].ToString());
                }
            }
            return -1;
        }
        /// <summary>
        /// Returns the first non-empty DID from the top, or -1 for an empty collection or when
        /// every DID is blank; a non-numeric DID makes int.Parse throw.
        /// </summary>
        public int GetFirstID(DataRowCollection rows)
        {
            for (int i = 0; i <= rows.Count - 1; i++)
            {
                if (!string.IsNullOrEmpty(rows[i]["DID"].ToString()))
                {
                    return int.Parse(rows[i]["DID"].ToString());
                }
            }
            return -1;
        }
        /// <summary>
        /// Same scan as GetFirstID, but it runs from the last row upwards.
        /// </summary>
        public int GetLastID(DataRowCollection rows)
        {
            for (int i = rows.Count - 1; i >= 0; i--)
            {
                if (!string.IsNullOrEmpty(rows[i]["DID"].ToString()))
                {
                    return int.Parse(rows[i]["DID"].ToString());
                }
            }
            return -1;
        }
        #endregion
    }
}

/*
 * Memory-backed provider for the brand list. Query runs the Web_BaseInfo_QueryBrand procedure with
 * the parent id, the stopped-item flag, the application root path and the session account id.
 * SetQueryParams clears every cache entry and then copies the new parent id and Deleted flag. The
 * four ID helpers walk a row collection to find the nearest row whose BRANDID is non-empty, parse
 * it as int, and return -1 when there is none.
 */
using System;
using System.Data;
using System.Transactions;
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.PtypeBrand.PageRefrences;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeBrand.DataSources
{
    [Serializable]
    public class PtypeBrandListPagerDataSource : MemoryDataProviderBase<PtypeBrandListPageParams>
    {
        public PtypeBrandListPagerDataSource(PtypeBrandListPageParams queryParams) : base(
            ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }

        protected override DataTable Query()
        {
            var result = new DataTable();
            var parameters = new SqlDbParameters();
            // A null ParID is sent as "00000". An empty string is not replaced and is passed as it
            // is.
            parameters.Add("@ParId",
                queryParams.ParID == null
                    ? "00000"
                    : queryParams.ParID);
            parameters.Add("@showStop", queryParams.Deleted);
            parameters.Add("@rootURL", WebUtils.AppRootPath);
            parameters.Add("@AccountID", SessionManager.AccountId());
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                result = context.QueryDataTable("Web_BaseInfo_QueryBrand", parameters,
                    null, null, CommandType.StoredProcedure);
            }

            return result;
        }

        public override void SetQueryParams(PtypeBrandListPageParams argument)
        {
            // The whole cache provider is cleared, not just this list's entries.
            Settings.CacheProvider.ClearAll();
            queryParams.ParID = argument.ParID;
            queryParams.Deleted = argument.Deleted;
        }

        /// <summary>
        /// Scans forward from the row after index now. With BRANDIDs "5", "", "9" and now=0, row 1
        /// is skipped as empty and 9 is returned. When now is the last index, the result is -1.
        /// </summary>
        public  int GetNextID(DataRowCollection rows,int now)
        {
            for (; now < rows.Count-1;now++)
            {
                // A DBNull BRANDID converts to an empty string and is skipped. Non-numeric text
                // makes int.Parse throw.
                if (!string.IsNullOrEmpty(rows[now + 1]["BRANDID"].ToString()))
                {
                 return int.Parse(rows[now + 1]["BRANDID"].ToString());
                }
            }

            return -1;
        }

        /// <summary>
        /// Scans backward from the row before index now. With BRANDIDs "5", "", "9" and now=2, the
        /// result is 5. When now=0, the result is -1.
        /// </summary>
        public int GetPreID(DataRowCollection rows, int now)
        {
            for (; now > 0; now--)
            {
                if (!string.IsNullOrEmpty(rows[now - 1]["BRANDID"].ToString()))
                {
                    return int.Parse(rows[now - 1]["BRANDID"].ToString());
                }
            }

            return -1;
        }

        /// <summary>
        /// Returns the first non-empty BRANDID in the collection, or -1 for an empty collection or
        /// one where every BRANDID is empty.
        /// </summary>
        public int GetFirstID(DataRowCollection rows)
        {
            for (int now = 0; now <= rows.Count - 1; now++)
            {
                if (!string.IsNullOrEmpty(rows[now]["BRANDID"].ToString()))
                {
                    return int.Parse(rows[now]["BRANDID"].ToString());
                }
            }

            return -1;
        }

        /// <summary>
        /// Mirror of GetFirstID that starts from the last row. With BRANDIDs "5", "9", "", it
        /// returns 9.
        /// </summary>
        public int GetLastID(DataRowCollection rows)
        {
            for (int now = rows.Count - 1; now >=0; now--)
            {
                if (!string.IsNullOrEmpty(rows[now]["BRANDID"].ToString()))
                {
                    return int.Parse(rows[now]["BRANDID"].ToString());
                }
            }

            return -1;
        }
    }
}

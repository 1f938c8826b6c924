/*
 * Loads the department list for a pager from the Web_BaseInfo_QueryDepartment stored procedure,
 * using the session EID and the parent ID and deleted flag held in the page parameters.
 * SetQueryParams clears the cache provider and updates those two filters, which Query reads on its
 * next run. The DID helpers work like those on the line-page provider: each scans the rows for a
 * non-empty DID and returns -1 when none is found.
 */
using TelriDor.Web.BasicConfigModules.Base.Common;
using Galbenia.Web.Script;
using System;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using System.Data;
using System.Web;
using JalviTec.Standard;
using JalviTec.ORM;
using TelriDor.Web.BasicConfigModules.Base.Department.PagerRefrences;

namespace TelriDor.Web.BasicConfigModules.Base.Department.DataSources
{
    [Serializable]
    public class DepartmentListPagerDataSource : MemoryDataProviderBase<DepartmentListPageParams>
    {
        public DepartmentListPagerDataSource(DepartmentListPageParams queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }

        protected override DataTable Query()
        {
           SqlDbParameters paramts = new SqlDbParameters();
            // A null ParID is sent as "00000", but an empty string is passed through as is.
            paramts.Add("@parid", queryParams.ParID ?? "00000");
            paramts.Add("@eid", SessionManager.EID);
            paramts.Add("@showDisable", queryParams.Deleted);
            // IsAll is always sent as 0 here.
            paramts.Add("@IsAll", 0);

            // The table is returned from inside the using block, so the context is disposed once
            // the query has completed.
            using (var context = this.DbContextFactory.Create())
            {
                return context.QueryDataTable("Web_BaseInfo_QueryDepartment", paramts, commandType: CommandType.StoredProcedure);
            }
        }

        public override void SetQueryParams(DepartmentListPageParams argument)
        {
            // ClearAll runs on the whole cache provider before the two filters change.
            Settings.CacheProvider.ClearAll();
            queryParams.ParID = argument.ParID;
            queryParams.Deleted = argument.Deleted;
        }

        /// <summary>
        /// Returns the first non-empty DID after index now. Example: with DIDs "3", "", "" and now
        /// = 0, rows 1 and 2 are checked and -1 is returned.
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
        /// Scans backwards from row now - 1 down to row 0 for a non-empty DID.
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
        /// GetFirstID and GetLastID scan the whole collection from opposite ends, and both return
        /// -1 for an empty collection.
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
    }
}

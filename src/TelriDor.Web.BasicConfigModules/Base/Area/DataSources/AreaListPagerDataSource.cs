/*
 * In-memory pager data source for the area list page: Query runs Web_BaseInfo_QueryArea for the
 * session operator under the chosen parent, and the ID helpers, identical to those of the line
 * data source, find the ARID of the next, previous, first or last row that has one. AreaList
 * creates it from its page parameters.
 */
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Base.Area.PageRefrences;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.DataValidate.Bases;

namespace TelriDor.Web.BasicConfigModules.Base.Area.DataSources
{
    [Serializable]
    public class AreaListPagerDataSource : MemoryDataProviderBase<AreaListPageParams>
    {
        public AreaListPagerDataSource(AreaListPageParams queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
            
        }

        protected override DataTable Query()
        {
            var para = new SqlDbParameters();
            // Only null falls back to "00000"; an empty ParID is sent as is.
            para.Add("@ParId", this.queryParams.ParID ?? "00000");            //父级的TypeID，如00200
            para.Add("@IfDeleted", this.queryParams.Deleted);
            para.Add("@eid", SessionManager.EID);
            // IsAll is 0 here; AreaPage.QueryStopInfo calls the same procedure with 1.
            para.Add("@IsAll", 0);
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return db.QueryDataTable("Web_BaseInfo_QueryArea", para);
            }
        }

        /// <summary>
        /// Returns -1 when no later row has a non-empty ARID.
        /// </summary>
        public int GetNextID(DataRowCollection rows, int now)
        {
            for (; now < rows.Count - 1; ++now)
            {
                if (!string.IsNullOrEmpty(rows[now + 1]["ARID"].ToString()))
                {
                    return int.Parse(rows[now + 1]["ARID"].ToString());
                }
            }
            return -1;
        }

        public int GetPreID(DataRowCollection rows, int now)
        {
            for (; now > 0; --now)
            {
                if (!string.IsNullOrEmpty(rows[now - 1]["ARID"].ToString()))
                {
                    return int.Parse(rows[now - 1]["ARID"].ToString());
                }
            }
            return -1;
        }

        public int GetFirstID(DataRowCollection rows)
        {
            for (int i = 0; i <= rows.Count - 1; ++i)
            {
                if (!string.IsNullOrEmpty(rows[i]["ARID"].ToString()))
                {
                    return int.Parse(rows[i]["ARID"].ToString());
                }
            }
            return -1;
        }

        public int GetLastID(DataRowCollection rows)
        {
            for (int i = rows.Count - 1; i >= 0; --i)
            {
                if (!string.IsNullOrEmpty(rows[i]["ARID"].ToString()))
                {
                    return int.Parse(rows[i]["ARID"].ToString());
                }
            }
            return -1;
        }

        /// <summary>
        /// Clears the cache, then copies only ParID and Deleted onto the current parameters; other
        /// fields keep their values, and a null ParID is later read as "00000".
        /// </summary>
        public override void SetQueryParams(AreaListPageParams argument)
        {
            Settings.CacheProvider.ClearAll();
            this.queryParams.ParID = argument.ParID;
            this.queryParams.Deleted = argument.Deleted;
        }
    }
}

/*
 * Loads the stock list for one parent category by calling the Web_BaseInfo_QueryStock stored
 * procedure with the parent id, the deleted flag and the session EID, and offers KID navigation
 * helpers over the returned rows. SetQueryParams clears the whole script cache before copying the
 * new parent id and deleted flag, so cached data from any page is dropped each time this filter
 * changes.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.BasicConfigModules.Base.Common;
using System;
using System.Data;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using TelriDor.Web.BasicConfigModules.Base.Stock.PageRefrences;

namespace TelriDor.Web.BasicConfigModules.Base.Stock.DataSources
{
    [Serializable]
    public class StockListPagerDataSource : MemoryDataProviderBase<StockListPageParams>
    {
        public StockListPagerDataSource(StockListPageParams queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams)
        {
        }

        protected override DataTable Query()
        {
            SqlDbParameters parms = new SqlDbParameters();
            // A null ParID falls back to "00000", the same default that StockLinePageParams gives
            // ParId.
            parms.Add("@ParId", queryParams.ParID ?? "00000");
            parms.Add("@IfDeleted", queryParams.Deleted);
            parms.Add("@eid", SessionManager.EID);
            parms.Add("@IsAll", 0);
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return db.QueryDataTable("Web_BaseInfo_QueryStock",parms, null, null, CommandType.StoredProcedure);
            }
        }

        public override void SetQueryParams(StockListPageParams argument)
        {
            Galbenia.Web.Script.Settings.CacheProvider.ClearAll();
            queryParams.ParID = argument.ParID;
            queryParams.Deleted = argument.Deleted;
        }

        /// <summary>
        /// Returns the first non-empty KID after row now, parsed as an int, or -1 if there is none;
        /// int.Parse throws on non-numeric text.
        /// </summary>
        public int GetNextID(DataRowCollection rows, int now)
        {
            for (int i = now; i < rows.Count - 1; i++)
            {
                if (!string.IsNullOrEmpty(rows[i + 1]["KID"].ToString()))
                {
                    return int.Parse((rows[i + 1]["KID"].ToString()));
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the nearest non-empty KID before row now, or -1 when now is 0 or every earlier
        /// KID is empty.
        /// </summary>
        public int GetPreID(DataRowCollection rows, int now)
        {
            for (int i = now; i > 0; i--)
            {
                if (!string.IsNullOrEmpty(rows[i - 1]["KID"].ToString()))
                {
                    return int.Parse((rows[i - 1]["KID"].ToString()));
                }
            }
            return -1;
        }

        /// <summary>
        /// 获取首条记录ID
        /// </summary>
        /// <param name="rows"></param> 
        /// <returns></returns>
        public int GetFirstID(DataRowCollection rows)
        {
            // Scans from the top and returns -1 for an empty collection.
            for (int i = 0; i <= rows.Count - 1; i++)
            {
                if (!string.IsNullOrEmpty(rows[i]["KID"].ToString()))
                {
                    return int.Parse((rows[i]["KID"].ToString()));
                }
            }
            return -1;
        }
        /// <summary>
        /// 获取最后一条记录ID
        /// </summary>
        /// <param name="rows"></param> 
        /// <returns></returns>
        public int GetLastID(DataRowCollection rows)
        {
            // Scans from the bottom, so trailing rows with an empty KID are skipped.
            for (int i = rows.Count - 1; i >= 0; i--)
            {
                if (!string.IsNullOrEmpty(rows[i]["KID"].ToString()))
                {
                    return int.Parse((rows[i]["KID"].ToString()));
                }
            }
            return -1;
        }
    }
}

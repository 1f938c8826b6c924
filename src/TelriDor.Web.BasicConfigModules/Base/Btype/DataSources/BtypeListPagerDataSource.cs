/*
 * Loads the btype list under one parent for a pager and lets a caller move between its rows. Query
 * calls the Web_BaseInfo_QueryBtype stored procedure with Params.Parid, Params.Eid, the Deleted
 * flag, the app root path and the session account ID. SetQueryParams is the only code that changes
 * those inputs. The navigation helpers work the same way as in BtypeLinePagerDataSource: they walk
 * the rows' BID column, skip blank values, and return -1 when nothing is found.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Common;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BasicConfigModules;
using TelriDor.Web.BasicConfigModules.Base;
using TelriDor.Web.BasicConfigModules.Base.Btype.Dtos;
using AutoMapper;
using TelriDor;
using TelriDor.Web.BasicConfigModules.Base.Btype.PageRefrences;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.BasicConfigModules.Base.Btype.DataSources
{
    [Serializable]
    public class BtypeListPagerDataSource : MemoryDataProviderBase<BtypeListPageParams>
    {
        protected int Deleted { get; set; }
        protected BtypeListPageParams Params { get; set; }
        public BtypeListPagerDataSource(BtypeListPageParams queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
            this.Params = queryParams;
        }

        /// <summary>
        /// The stored procedure runs again on every call inside a freshly created context that is
        /// disposed afterwards, and its DataTable is returned directly.
        /// </summary>
        protected override DataTable Query()
        {
            using (var ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                DataTable dt = new DataTable();
                var p = new SqlDbParameters();
                p.Add("@parid", Params.Parid);
                p.Add("@eid", Params.Eid);
                p.Add("@showDisable", Deleted);
                p.Add("@rootURL", WebUtils.AppRootPath);
                p.Add("@AccountID", SessionManager.AccountId());
                return ctx.QueryDataTable("Web_BaseInfo_QueryBtype", p, null, null, System.Data.CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// The four ID helpers treat DBNull and empty BIDs alike and parse the first non-blank one
        /// in the search direction with int.Parse.
        /// </summary>
        public int GetNextID(DataRowCollection rows, int now)
        {
            while (now < rows.Count - 1)
            {
                if (!string.IsNullOrEmpty(rows[now + 1]["BID"].ToString()))
                {

                    return int.Parse(rows[now + 1]["BID"].ToString());
                }
                now = now + 1;
            }
            return -1;
        }

        public int GetPreID(DataRowCollection rows, int now)
        {
            while (now > 0)
            {
                if (!string.IsNullOrEmpty(rows[now - 1]["BID"].ToString()))
                {
                    return int.Parse(rows[now - 1]["BID"].ToString());
                }
                now = now - 1;
            }
            return -1;
        }

        public int GetFirstID(DataRowCollection rows)
        {
            for (int i = 0; i <= rows.Count - 1; i++)
            {
                if (!string.IsNullOrEmpty(rows[i]["BID"].ToString()))
                {
                    return Int32.Parse(rows[i]["BID"].ToString());
                }

            }
            return -1;
        }

        public int GetLastID(DataRowCollection rows)
        {
            for (int i = rows.Count-1; i >=0; i--)
            {
                if (!string.IsNullOrEmpty(rows[i]["BID"].ToString()))
                {
                    return Int32.Parse(rows[i]["BID"].ToString());
                }

            }
            return -1;
        }

        public override void SetQueryParams(BtypeListPageParams argument)
        {
            Params.Eid = SessionManager.EID;
            // A null or empty Parid keeps the current parent, so a search can change Deleted
            // without moving to another branch. Eid is always reset from the session.
            Params.Parid = (argument.Parid == null || argument.Parid == "") ? Params.Parid : argument.Parid;
            Deleted = argument.Deleted;
        }
    }
}

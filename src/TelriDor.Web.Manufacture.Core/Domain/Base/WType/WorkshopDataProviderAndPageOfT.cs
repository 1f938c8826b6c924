/*
 * Supplies workshop list data and tree helpers for pages. WorkshopDataProvider runs the
 * Web_Bas_QueryWorkshop procedure with the filters in its WorkshopPageParams and the session user,
 * and returns the resulting DataTable to its base class. Its four ID helpers search that table's
 * rows for the nearest non-empty WID before or after a position, or for the first or last such
 * WID. WorkshopPage adds a web method that returns the parent path of a type id, and builds a tree
 * data source over bas_workshop.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Linq;
using TelriDor.DbConnection;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.WType
{
    [System.Serializable]
    public class WorkshopDataProvider: MemoryDataProviderBase<WorkshopPageParams>
    {
        public WorkshopDataProvider(WorkshopPageParams param, bool firstSkipQuery = false)
            : base(ConnectionUtils.GetSessionConnectionString, param, firstSkipQuery)
        {
        }

        public override void SetQueryParams(WorkshopPageParams arguemnt)
        {
            // Query reads queryParams each time it runs, so values set here apply from the next
            // query.
            queryParams = arguemnt;
        }

        protected override System.Data.DataTable Query()
        {
            var parm = new SqlDbParameters();
            parm.Add("@parid", queryParams.ParID);
            parm.Add("@OperatorID", SessionManager.EID);
            parm.Add("@deleted", queryParams.Deleted);
            parm.Add("@isline", queryParams.isline);
            parm.Add("@usercode", queryParams.UserCode);
            parm.Add("@pycode", queryParams.PyCode);
            // Null becomes an empty string, and leading and trailing commas are trimmed: ",3,5,"
            // is sent as "3,5".
            parm.Add("@eid", (queryParams.EID ?? "").Trim(','));
            parm.Add("@name", queryParams.Name);
            parm.Add("@fullname", queryParams.FullName);

            System.Data.DataTable dt;
            // The context factory is resolved from the container on each query, and the context is
            // disposed once the table is read.
            using (var dbcontext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                dt = dbcontext.QueryDataTable("Web_Bas_QueryWorkshop", parm, null, 120, System.Data.CommandType.StoredProcedure, true);
            }

            return dt;
        }

        /// <summary>
        /// Scans the rows after now and returns the first non-empty WID as an int, or -1 if there
        /// is none. With WIDs 4, empty, 9 and now 0, row 1 is skipped and 9 is returned. A DBNull
        /// WID reads as empty and is skipped.
        /// </summary>
        public int GetNextID(System.Data.DataRowCollection rows, int now)
        {
            for (; now < rows.Count - 1; now++)
            {
                if (!string.IsNullOrEmpty(rows[now + 1]["WID"].ToString()))
                {
                    return int.Parse(rows[now + 1]["WID"].ToString());
                }
            }
            return -1;
        }
        /// <summary>
        /// Mirror of GetNextID, scanning towards row 0: with WIDs 4, empty, 9 and now 2, it returns
        /// 4.
        /// </summary>
        public int GetPreID(System.Data.DataRowCollection rows, int now)
        {
            for (; now > 0; now--)
            {
                if (!string.IsNullOrEmpty(rows[now - 1]["WID"].ToString()))
                {
                    return int.Parse(rows[now - 1]["WID"].ToString());
                }
            }
            return -1;
        }
        /// <summary>
        /// Returns the first non-empty WID from the top, or -1 when the table is empty or has no
        /// WID.
        /// </summary>
        public int GetFirstID(System.Data.DataRowCollection rows)
        {
            for (int i = 0; i <= rows.Count - 1; i++)
            {
                if (!string.IsNullOrEmpty(rows[i]["WID"].ToString()))
                {
                    return int.Parse(rows[i]["WID"].ToString());
                }
            }
            return -1;
        }
        /// <summary>
        /// Returns the last non-empty WID from the bottom, or -1 when none is found.
        /// </summary>
        public int GetLastID(System.Data.DataRowCollection rows)
        {
            for (int i = rows.Count - 1; i >= 0; i--)
            {
                if (!string.IsNullOrEmpty(rows[i]["WID"].ToString()))
                {
                    return int.Parse(rows[i]["WID"].ToString());
                }
            }
            return -1;
        }
    }



    public class WorkshopPage<T> : ParamsPagerController<T> where T : PageBaseParams
    {
        /// <summary>
        /// 树形
        /// </summary>
        /// <param name="typeid"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetCategoryPath(string typeid)
        {
            // Returns the "path" column of the first row from Web_GetParentPath for this type id
            // and session user, called with flag 13; the ?. operators give null when no row comes
            // back.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var parm = new SqlDbParameters();

                parm.Add("@operaterid", SessionManager.EID);
                parm.Add("@typeid", typeid);
                parm.Add("@flag", 13);

                return dbContext.Select("Web_GetParentPath",param: parm, commandType:System.Data.CommandType.StoredProcedure)?.FirstOrDefault()?.GetValue<string>("path");
            }
        }

        public DbTreeDataSource GetTree(string parId)
        {
            // Builds a DbTreeDataSource over the bas_workshop rows that BaseUtils returns for
            // parId, naming the fullname, typeid and parid columns and the value "root".
            return new DbTreeDataSource(BaseUtils.GetTreeViewData(parId, "bas_workshop", 0), "fullname", "typeid", "parid", "root");
        }
    }
}

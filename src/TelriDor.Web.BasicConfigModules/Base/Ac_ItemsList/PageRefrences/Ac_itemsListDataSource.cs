/*
 * Two row sources over account items. Ac_itemsListDataSource lists items by type, parent and
 * deleted state through Web_QueryAcItems. Ac_itemsListLineDataSource loads the line under a parent
 * through Web_QueryAcItemsLineByParid, optionally with paths. Both share Ac_itemsListPageParams.
 * Each source holds that object and rewrites it in SetQueryParams, then clears the whole cache.
 * Both offer the same AID navigation helpers, where -1 means no row was found.
 */
using System;
using System.Data;

using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.BasicConfigModules.Base.Ac_ItemsList.PageRefrences;
using JalviTec.ORM;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.BasicConfigModules.Base.Ac_ItemsList.PageRefrences
{
    #region NewDataSource
    [Serializable]
    public class Ac_itemsListDataSource : MemoryDataProviderBase<Ac_itemsListPageParams>
    {
        /// <summary>
        /// Keeps the caller's parameter object as queryParams.
        /// </summary>
        public Ac_itemsListDataSource(Ac_itemsListPageParams queryParams ,int deleted = 0)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
            this.queryParams = queryParams;
        }

        /// <summary>
        /// Filters by type, deleted state, operator and parent. UserCode and FullName are not sent.
        /// Database exceptions propagate as they are, unlike the line source, which wraps them.
        /// </summary>
        protected override DataTable Query()
        {
            using (var cc = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters param = new SqlDbParameters();

                param.Add("@TypeName", this.queryParams.TypeName);
                param.Add("@Deleted", this.queryParams.Deleted);
                param.Add("@OpertiorId", this.queryParams.OperatorId);
                param.Add("@ParId", this.queryParams.ParId);

                return CustomDapperExtensions.QueryDataTable(cc, "Web_QueryAcItems",param,null,null,System.Data.CommandType.StoredProcedure,true);
            }
        }



        /// <summary>
        /// Clears every cache entry, then copies the filters. OperatorId and ShowPath keep their
        /// values from construction.
        /// </summary>
        public override void SetQueryParams(Ac_itemsListPageParams argument)
        {
            Settings.CacheProvider.ClearAll();
            this.queryParams.TypeName = argument.TypeName;
            this.queryParams.UserCode = argument.UserCode;
            this.queryParams.FullName = argument.FullName;
            this.queryParams.Deleted = argument.Deleted;
            this.queryParams.ParId = argument.ParId;
        }

        /// <summary>
        /// Same navigation helpers as the query data source: each skips rows with an empty AID,
        /// returns -1 when none is found, and throws if an AID is not an integer.
        /// </summary>
        public int GetNextID(DataRowCollection rows, int now)
        {
            for (; now < rows.Count - 1; now++)
            {
                if (!string.IsNullOrEmpty(rows[now + 1]["AID"].ToString()))
                {
                    return int.Parse(rows[now + 1]["AID"].ToString());
                }
            }
            return -1;
        }

        public int GetPreID(DataRowCollection rows, int now)
        {
            for (; now > 0; now--)
            {
                if (!string.IsNullOrEmpty(rows[now - 1]["AID"].ToString()))
                {
                    return int.Parse(rows[now - 1]["AID"].ToString());

                }
            }

            return -1;
        }

        public int GetFirstID(DataRowCollection rows)
        {
            for (int i = 0; i <= rows.Count - 1; i++)
            {
                if (!string.IsNullOrEmpty(rows[i]["AID"].ToString()))
                {
                    return int.Parse(rows[i]["AID"].ToString());
                }
            }
            return -1;
        }

        public int GetLastID(DataRowCollection rows)
        {
            for (int i = rows.Count - 1; i >= 0; i--)
            {
                if (!string.IsNullOrEmpty(rows[i]["AID"].ToString()))
                {
                    return int.Parse(rows[i]["AID"].ToString());
                }
            }

            return -1;
        }
    }
    #endregion

    #region Ac_itemsListLineDataSource
    /// <summary>
    /// Loads the rows under one parent (ParId). ShowPath is passed through to the procedure.
    /// </summary>
    [Serializable]
    public class Ac_itemsListLineDataSource : MemoryDataProviderBase<Ac_itemsListPageParams>
    {
        public Ac_itemsListLineDataSource(Ac_itemsListPageParams queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
            this.queryParams = queryParams;
        }

        /// <summary>
        /// Any failure, including bad parameters, becomes the same generic "reopen the page"
        /// exception.
        /// </summary>
        protected override DataTable Query()
        {
            using (var cc = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                try
                {
               
                SqlDbParameters param = new SqlDbParameters();

                param.Add("@TypeName", this.queryParams.TypeName);
                param.Add("@OpertiorId", this.queryParams.OperatorId);
                param.Add("@ParId", this.queryParams.ParId);
                param.Add("@ShowPath", this.queryParams.ShowPath);

                return CustomDapperExtensions.QueryDataTable(cc, "Web_QueryAcItemsLineByParid", param, null, null, System.Data.CommandType.StoredProcedure, true);
                }
                catch
                {
                    throw new Exception("数据异常，请重新打开页面！");
                }
            }
        }

        /// <summary>
        /// ShowPath is not copied here, so a line source keeps the ShowPath it was built with even
        /// after new filters arrive.
        /// </summary>
        public override void SetQueryParams(Ac_itemsListPageParams argument)
        {
            Settings.CacheProvider.ClearAll();
            this.queryParams.TypeName = argument.TypeName;
            this.queryParams.UserCode = argument.UserCode;
            this.queryParams.FullName = argument.FullName;
            this.queryParams.Deleted = argument.Deleted;
            this.queryParams.ParId = argument.ParId;
        }

        public int GetNextID(DataRowCollection rows, int now)
        {
            for (; now < rows.Count - 1; now++)
            {
                if (!string.IsNullOrEmpty(rows[now + 1]["AID"].ToString()))
                {
                    return int.Parse(rows[now + 1]["AID"].ToString());
                }
            }
            return -1;
        }

        public int GetPreID(DataRowCollection rows, int now)
        {
            for (; now > 0; now--)
            {
                if (!string.IsNullOrEmpty(rows[now - 1]["AID"].ToString()))
                {
                    return int.Parse(rows[now - 1]["AID"].ToString());

                }
            }

            return -1;
        }

        public int GetFirstID(DataRowCollection rows)
        {
            for (int i = 0; i <= rows.Count - 1; i++)
            {
                if (!string.IsNullOrEmpty(rows[i]["AID"].ToString()))
                {
                    return int.Parse(rows[i]["AID"].ToString());
                }
            }
            return -1;
        }

        public int GetLastID(DataRowCollection rows)
        {
            for (int i = rows.Count - 1; i >= 0; i--)
            {
                if (!string.IsNullOrEmpty(rows[i]["AID"].ToString()))
                {
                    return int.Parse(rows[i]["AID"].ToString());
                }
            }

            return -1;
        }
    }
    #endregion

    [Serializable]
    public partial class Ac_itemsListPageParams : PageBaseParams
    {
        /// <summary>
        /// Taken from SessionManager.EID when the parameter object is created. Later changes in the
        /// session do not update it.
        /// </summary>
        public Int32 OperatorId { get; set; } = SessionManager.EID;
        /// <summary>
        /// UserCode and FullName are public fields, not properties, and start as empty strings.
        /// Only the query data source sends them to the database.
        /// </summary>
        public string UserCode = "";
        public string FullName = "";
        public string TypeName
        {
            get;
            set;
        }

        /// <summary>
        /// ParId is a string, and it is passed to the procedures unchanged.
        /// </summary>
        public string ParId
        {
            get;
            set;
        }

        public int Deleted
        {
            get;
            set;
        }

        /// <summary>
        /// Read only by Ac_itemsListLineDataSource.
        /// </summary>
        public bool ShowPath
        {
            get;
            set;
        }
    }
}

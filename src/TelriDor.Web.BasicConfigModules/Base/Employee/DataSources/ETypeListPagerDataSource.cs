/*
 * Supplies the employee list page with rows from the Web_BaseInfo_QueryEtype stored procedure, run
 * on the session connection with the parent id, the deleted filter, the current operator, the
 * account and the app root path. SetQueryParams clears the script cache and copies only the new
 * parent and deleted filter into the stored parameters that Query reads. The four ID helpers walk
 * a returned row collection to find the first, last, next or previous row with a non-empty EID, so
 * a caller can step through the list.
 */
using System;
using TelriDor.Web.BasicConfigModules.Base.Employee.PageRefrences;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using System.Data;
using TelriDor.DbConnection;
using JalviTec.ORM;
using Galbenia.Web.Common;


namespace TelriDor.Web.BasicConfigModules.Base.Employee.DataSources
{
    /// <summary>
    /// 职员列表页面数据源
    /// </summary>
    [Serializable]
    public class ETypeListPagerDataSource : MemoryDataProviderBase<ETypeListPageParams>
    {
        /// <summary>
        /// 自定义字段起始列;[自定义字段的值可以在返回的数据源中directive=1的方式取得]
        /// </summary>
        private const int cCustomerColumnStartIndex = 1;

        /// <summary>
        /// 初始化实例
        /// </summary>
        /// <param name="queryParams">查询参数对象</param>
        public ETypeListPagerDataSource(ETypeListPageParams queryParams) :
            base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }

        /// <summary>
        /// 查询函数
        /// </summary>
        /// <returns></returns>
        protected override DataTable Query()
        {
            var queryDataTable = new DataTable();
            // When ParID is null the parent defaults to "00001"; @IsAll is always sent as 0.
            var sqlparams = new SqlDbParameters
            {
                { "@ParId", this.queryParams.ParID ?? "00001" },
                { "@EID", SessionManager.EID },
                { "@ifDeleted",this.queryParams.Deleted },
                { "@IsAll",0 },
                { "@rootURL", WebUtils.AppRootPath },
                { "@AccountID", SessionManager.AccountId() },
            };
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The procedure result replaces the empty table made above, and the context is
                // disposed when the using block ends.
                queryDataTable = context.QueryDataTable("Web_BaseInfo_QueryEtype", sqlparams, null, null, CommandType.StoredProcedure);
            }
            return queryDataTable;
        }

        /// <summary>
        /// 设置数据源
        /// </summary>
        /// <param name="argument"></param>
        public override void SetQueryParams(ETypeListPageParams argument)
        {//保证每次查询都是重新查询的，从而使可防护性字段可用（多组织）
            Galbenia.Web.Script.Settings.CacheProvider.ClearAll();

            // Only ParID and Deleted are taken from argument; any other values it carries are not
            // copied.
            this.queryParams.ParID = argument.ParID;
            this.queryParams.Deleted = argument.Deleted;
        }

        /// <summary>
        /// 获得下一个EID
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="now"></param>
        /// <returns></returns>
        public int GetNextID(DataRowCollection rows, int now)
        {
            // Scans from row now+1 onward and returns the first non-empty EID as an int, or -1.
            // Example: EIDs "5", "", "8" with now 0 skip the empty row 1 and return 8, while now
            // at the last index returns -1 at once. A DBNull EID prints as empty and is skipped; a
            // non-numeric one makes int.Parse throw.
            for (; now < rows.Count - 1; now++)
            {
                if (!string.IsNullOrEmpty(rows[now + 1]["EID"].ToString()))
                {
                    return int.Parse(rows[now + 1]["EID"].ToString());
                }
            }
            return -1;
        }

        /// <summary>
        /// 获得上一个EID
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="now"></param>
        /// <returns></returns>
        public int GetPreID(DataRowCollection rows, int now)
        {
            // Mirror of GetNextID going backward from row now-1; now 0 returns -1 without reading
            // any row.
            for (; now > 0; now--)
            {
                if (!string.IsNullOrEmpty(rows[now - 1]["EID"].ToString()))
                {
                    return int.Parse(rows[now - 1]["EID"].ToString());
                }
            }
            return -1;
        }

        /// <summary>
        /// 获得第一个EID
        /// </summary>
        /// <param name="rows"></param>
        /// <returns></returns>
        public int GetFirstID(DataRowCollection rows)
        {
            // Returns the first non-empty EID from the top, or -1 for an empty collection or when
            // every EID is empty.
            for (int i = 0; i < rows.Count; i++)
            {
                if (!string.IsNullOrEmpty(rows[i]["EID"].ToString()))
                {
                    return int.Parse(rows[i]["EID"].ToString());
                }
            }
            return -1;
        }

        /// <summary>
        /// 获得最后一个EID
        /// </summary>
        /// <param name="rows"></param>
        /// <returns></returns>
        public int GetLastID(DataRowCollection rows)
        {
            // Same scan as GetFirstID but from the bottom row upward.
            for (int i = rows.Count - 1; i >= 0; i--)
            {
                if (!string.IsNullOrEmpty(rows[i]["EID"].ToString()))
                {
                    return int.Parse(rows[i]["EID"].ToString());
                }
            }
            return -1;
        }
    }
}

/*
 * Pages the product type list through a stored procedure and works out, for one product, which
 * rows come before it, after it, first and last. RedisQueryDBInfo gives the RedisPagerDataSource
 * base a description of the Web_Bas_QueryPtype call, with filter values from queryParams, which
 * SetQueryParams updates. GetRangeExecute either hands off to the base when useRedis is set or
 * searches the cached table itself. In that case it finds the row by PID and passes the row's
 * index to the four row helpers. Each helper returns an empty HashObject rather than null when no
 * such row exists.
 */
using System;

using System.Data;

using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using Galbenia.Web.Ajax;
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using JalviTec.ORM;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.BasicConfigModules.Base.Ptype.PageRefrences;
using TelriDor.Web.BasicConfigModules.Domain;

namespace TelriDor.Web.BasicConfigModules.Base.Ptype.DataSources
{
    [Serializable]
    public class PTypeListPagerDataSource : RedisPagerDataSource<PtypeListPageParams>
    {
        public PTypeListPagerDataSource(PtypeListPageParams queryParams)
            : base(queryParams, false)
        {
        }
          /// <summary>
        /// 获取后一条记录，没有则返回空对象
        /// </summary>
        /// <param name="now"></param>
        /// <returns></returns>
        public IHashObject GetNextID(DataRowCollection rows,int now)
        {
            // A negative index yields an empty object instead of indexing out of range.
            if (now < 0)
            {
                return new HashObject();
            }
            // With 3 rows, now=1 returns row 2, while now=2 has no next row and gets an empty
            // object.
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
        /// 获取前一条数据的编号
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="nowIndex"></param>
        /// <returns></returns>
        public IHashObject GetPreID(DataRowCollection rows,int nowIndex)
        {
            // Together these checks reject a nowIndex of 0 or below, so the first row never has a
            // previous row.
            if(nowIndex < 0 || (nowIndex - 1)<0)
            {
                return new HashObject();
            }
            // Guards against an index past the end of the table: with 3 rows, nowIndex 5 returns
            // an empty object instead of reading row 4.
            if ( (nowIndex - 1) <= rows.Count - 1)
            {
                return DbHelper.DataRowToObject(rows[nowIndex - 1]);
            }
            else
            {
                return new HashObject();
            }
        }
        /// <summary>
        /// 获取对应数据结果集的第一条记录编号
        /// </summary>
        /// <param name="rows"></param>
        /// <returns></returns>
        public IHashObject GetFirstID(DataRowCollection rows)
        {
            // An empty result set gives an empty object, so callers always receive a non-null
            // value.
            if (rows.Count <= 0)
            {
                return new HashObject();
            }
            return DbHelper.DataRowToObject(rows[0]);
        }
        /// <summary>
        /// 获取对应数据结果集的最后一条记录编号
        /// </summary>
        /// <param name="rows"></param>
        /// <returns></returns>
        public IHashObject GetLastID(DataRowCollection rows)
        {
            if (rows.Count <= 0)
            {
                return new HashObject();
            }
            // Index of the last row, e.g. 2 when there are 3 rows; the check above keeps it from
            // being -1.
            int maxrows = rows.Count - 1;
            return DbHelper.DataRowToObject( rows[maxrows]);
        }

        protected override bool RedisDataSourceEnable()
        {
            return true;
        }

        /// <summary>
        /// Copies only Parid, Deleted and Order from argument, then calls InvalidateCache. Path and
        /// FormId keep whatever values queryParams already had.
        /// </summary>
        public override void SetQueryParams(PtypeListPageParams argument)
        {
            this.queryParams.Parid = argument.Parid;
            this.queryParams.Deleted= argument.Deleted;
            this.queryParams.Order = argument.Order;
          
            this.InvalidateCache();
        }

        protected override DBQueryEntity RedisQueryDBInfo()
        {
            SqlDbParameters p = new SqlDbParameters();
            // A null Parid falls back to "00000", the same value PtypeListPageParams starts with.
            p.Add("@ParId", this.queryParams.Parid ?? "00000");
            p.Add("@EID", SessionManager.EID);
            p.Add("@Deleted", this.queryParams.Deleted);
            // Always 0 here; no page parameter sets it.
            p.Add("@IsAll", 0);
            p.Add("@OrderLimit", this.queryParams.Order);
            p.Add("@rootURL", WebUtils.AppRootPath);
            p.Add("@AccountID", SessionManager.AccountId());
            // SetQueryParams does not copy Path, so this is the Path already held by queryParams.
            p.Add("@path", this.queryParams.Path);

           
            DBQueryEntity entity = new DBQueryEntity()
            {
                ConnnectionString = ConnectionUtils.GetSessionConnectionString,
                SqlCommandType = CommandType.StoredProcedure,
                Parameters = p,
                Sql = "Web_Bas_QueryPtype"
            };
            return entity;
        }
        public override string PrimaryKey()
        {
            return "pid";
        }
        /// <summary>
        /// 根据id查询前一条数据 后一条数据 第一条数据和最后一条数据的pid
        /// </summary>
        /// <returns></returns>
        protected override DataSourceRange GetRangeExecute(bool useRedis,int currRowScore,int PrimaryKeyID = -1)
        {
            if (useRedis)
            {
                return base.GetRangeExecute(useRedis,currRowScore,PrimaryKeyID);
            }
            else
            {
                // Without a non-negative key the row cannot be looked up. A null result here means
                // no range at all, unlike the helpers, which return empty objects for missing
                // neighbours.
                if (PrimaryKeyID < 0)
                {
                    return null;
                }
                // A null cached table leaves nothing to search, so no range is returned.
                DataTable redisData = QueryCache();
                if (redisData == null)
                {
                    return null;
                }
                // If no row in the cached table matches the PID, there is no range to return.
                DataRow[] currRow = redisData.Select("PID='" + PrimaryKeyID + "'");
                if (currRow.Length == 0)
                {
                    return null;
                }
                // IndexOf gives the row's position in Rows, which the previous and next helpers
                // use. The first and last helpers ignore it.
                int now = redisData.Rows.IndexOf(currRow[0]);
                return new DataSourceRange() { PreviousRow = GetPreID(redisData.Rows, now), NextRow = GetNextID(redisData.Rows, now), FirstRow = GetFirstID(redisData.Rows), LastRow = GetLastID(redisData.Rows)  };
            }
           
        }
       
    }
}

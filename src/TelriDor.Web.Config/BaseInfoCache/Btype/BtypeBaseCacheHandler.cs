/*
 * Supplies the counterparty base-info cache with its rows from the database by passing its
 * configuration entry to the shared cache handler base and overriding its two data-access hooks. A
 * full load runs one stored procedure for the whole tenant, and a partial load runs a second one
 * for a list of primary keys. Both hooks return an open data reader and leave reading it to the
 * caller.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Models.BaseInfoCache;
using System.Collections.Generic;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.Web.Config.BaseInfoCache.Btype
{
    /// <summary>
    /// 往来单位缓存
    /// </summary>
    public class BtypeBaseCacheHandler : AbstractBaseCacheHandler<BaseCacheConfig>
    {
        /// <summary>
        /// Binds this handler to the counterparty entry of the cache configuration collection.
        /// </summary>
        public BtypeBaseCacheHandler() : base(BaseInfoCacheCollection.BtypeConfig)
        {
        }

        protected override IDataReader GetFullDataFromDb(IDbContext dbContext, BaseInfoCacheConfiguration args)
        {
            // Tenant and root URL are the only inputs, so each call reads every counterparty row
            // of that tenant. The query runs inside the context's current transaction.
            SqlDbParameters sqlDbParameters = new SqlDbParameters();
            sqlDbParameters.Add("@AccountID", args.TenantId);
            sqlDbParameters.Add("@RootUrl", args.AppRootUrl);
            return dbContext.QueryDataReader("GP_Cache_BtypeBaseInfo", sqlDbParameters, dbContext.Transaction, null, CommandType.StoredProcedure);

        }

        protected override IDataReader GetPartDataFromDb(IDbContext dbContext, BaseInfoCacheConfiguration args, IList<string> primaryKeyValues)
        {
            SqlDbParameters sqlDbParameters = new SqlDbParameters();
            // All keys go into one comma-joined string, for example ["12","57"] becomes "12,57".
            // An empty list sends an empty string.
            sqlDbParameters.Add("@BID", string.Join(",", primaryKeyValues));
            // The null-conditional access means a null args sends null tenant and root URL values
            // instead of throwing. Unlike the full load, this query is given no transaction.
            sqlDbParameters.Add("@AccountID", args?.TenantId);
            sqlDbParameters.Add("@RootUrl", args?.AppRootUrl);
            return dbContext.QueryDataReader("GP_Cache_BtypeBaseInfoByBatchIds", sqlDbParameters, null, null, CommandType.StoredProcedure);
        }
    }



}

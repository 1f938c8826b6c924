/*
 * Cache handler for the ptype config: it binds the base handler to the pid key and the bas_ptype
 * name. It supplies the data readers for full and partial loads from two stored procedures, both
 * scoped by tenant id and app root url.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.Models.BaseInfoCache;
using JalviTec.ORM;

namespace TelriDor.Web.Config.BaseInfoCache.Ptype
{
    /// <summary>
    /// Ptype缓存
    /// </summary>
    public class PtypeBaseCacheHandler : AbstractBaseCacheHandler<BaseCacheConfig>
    {

        public PtypeBaseCacheHandler() : base(BaseInfoCacheCollection.PtypeConfig)
        {
        }


        /// <summary>
        /// 拉取全量逻辑
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        protected override IDataReader GetFullDataFromDb(IDbContext dbContext, BaseInfoCacheConfiguration args)
        {
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@AccountID", args.TenantId);
            parameters.Add("@RootUrl", args.AppRootUrl);
            // Runs inside the context's current transaction. args is dereferenced directly, so a
            // null args throws here.
            return dbContext.QueryDataReader("GP_Cache_PtypeBaseInfo", parameters, dbContext.Transaction, commandType: CommandType.StoredProcedure);
        }



        /// <summary>
        /// 拉取局部逻辑
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="args"></param>
        /// <param name="primaryKeyValues"></param>
        /// <returns></returns>
        protected override IDataReader GetPartDataFromDb(IDbContext dbContext, BaseInfoCacheConfiguration args, IList<string> primaryKeyValues)
        {
            SqlDbParameters parameters = new SqlDbParameters();
            // Keys are sent as one comma-joined string, e.g. ["12","15"] gives "12,15". Unlike the
            // full load, no transaction is passed, and a null args sends null tenant and url
            // values.
            parameters.Add("@PID", string.Join(",", primaryKeyValues));
            parameters.Add("@AccountID", args?.TenantId);
            parameters.Add("@RootUrl", args?.AppRootUrl);
            return dbContext.QueryDataReader("GP_Cache_PtypeBaseInfoByBatchIds", parameters, commandType: CommandType.StoredProcedure);
        }
    }
}

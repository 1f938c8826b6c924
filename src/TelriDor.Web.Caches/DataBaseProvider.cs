/*
 * Base class for the loaders CacheDefineManager resolves by type. Query wraps the subclass's
 * GetData: a null context returns null, and any exception is logged and turned into null, which
 * the manager then replaces with an empty result. Logger starts as NullLogger, so errors are
 * dropped until a logger is set.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Runtime.Session;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.Caches
{
    /// <summary>
    /// 数据库提供程序
    /// </summary>
    public abstract class DataBaseProvider : IDataBaseProvider
    {
        /// <summary>
        /// 日志提供程序
        /// </summary>
        public ILogger Logger { get; set; } = NullLogger.Instance;
        /// <summary>
        /// Factory that subclasses use to open database contexts.
        /// </summary>
        protected IDbContextFactory dbFactory;
        public DataBaseProvider(IDbContextFactory factory)
        {
            this.dbFactory = factory;
        }
        /// <summary>
        /// Reads one FMD_AccountList row from the master database by id; FirstOrDefault gives null
        /// when no row matches.
        /// </summary>
        private Web.Models.MasterDB.AccountList_Model GetAccount(int tenantId)
        {
            using (var dbconext=dbFactory.CreateFxMaster())
            {
                var sql = @"
                                SELECT   [id]
                                              ,aguid
                                              ,acode
                                              ,aname
                                              ,dbname
                                              ,display
                                              ,displayorder
                                              ,actived
                                              ,createtime
                                              ,companyid
                                FROM [dbo].[FMD_AccountList]
                                WHERE id=@id";
                // The id goes in as a parameter, not into the SQL text.
                var dp = new SqlDbParameters();
                dp.Add("@id", tenantId);
                return dbconext.Query<Web.Models.MasterDB.AccountList_Model>(sql,dp).FirstOrDefault();
            }

        }
        /// <summary>
        /// 请求数据库
        /// </summary>
        /// <param name="tenantIdInfo"></param>
        /// <returns></returns>

        public virtual object Query(IUserContext tenantIdInfo)
        {
            // Exceptions from GetData stop here, so a failing load yields null instead of breaking
            // the cache read.
            try
            {

                if (tenantIdInfo == null)
                {
                    return null;
                }
                return GetData(tenantIdInfo);
            }
            catch (Exception ex)
            {
                // Logs the concrete provider type and the context's user, tenant and company ids.
                Logger.Error($"数据库加载缓存数据时出错({this.GetType().Name}),UserID:{tenantIdInfo.UserId},TenantId:{tenantIdInfo.TenantId},companyID:{tenantIdInfo.CompanyID}", ex);
                return null;
            }
        }


        /// <summary>
        /// 获取缓存数据
        /// </summary>
        /// <param name="tenantIdInfo"></param>
        /// <returns></returns>
        protected abstract object GetData(IUserContext tenantIdInfo);
      
    }
}

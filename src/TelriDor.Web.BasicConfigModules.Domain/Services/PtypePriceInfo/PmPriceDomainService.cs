/*
 * Saves product price data and product info through PmPriceRepository, each call on its own
 * context and transaction. Both methods commit before touching the cache. On failure they roll
 * back, skip the cache and rethrow a plain Exception with the original message.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.Model.PtypePriceInfo;
using TelriDor.Web.BasicConfigModules.Domain.Repositories.PtypePriceInfo;
using System;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config.BaseInfoCache.Ptype;

namespace TelriDor.Web.BasicConfigModules.Domain.Services.PtypePriceInfo
{
    /// <summary>
    /// 商品数据操作实现类
    /// </summary>
    public class PmPriceDomainService : TelriDor.Web.BasicConfigModules.Domain.Services.PtypePriceInfo.IPmPriceDomainService, ITransientDependency
    {
        private IPmPriceRepository _pmPriceRepository;
        protected IDbContextFactory DbContextFacotry { get; }
        protected IDbContext IDbContext { get; set; }
        public ILogger Logger { get; set; } = IocInstance.Log;

        public PmPriceDomainService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        /// Returns the repository's result. After the commit, it refreshes the whole product part
        /// cache rather than a single entry.
        /// </summary>
        public bool Save(PmPriceBatchEntity entity)
        {
            using (IDbContext = this.DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                    _pmPriceRepository = new PmPriceRepository(IDbContext);
                    var result = _pmPriceRepository.Save(entity);
                    IDbContext.Commit();
                    // Runs after Commit, so a rolled-back save never refreshes the cache.
                    PtypeBaseInfoSetting.RefreshPartCacheBaseInfoWrap();
                    return result;
                }
                catch (Exception ex)
                {
                    IDbContext.Rollback();
                    throw new Exception(ex.Message);
                }
            }
        }

        /// <summary>
        /// Returns the id from the repository's save, while the single cache entry it sets is keyed
        /// by entity.Pid.
        /// </summary>
        public int SavePtypeInfo(SavePtypeInfoEntity entity)
        {
            using (IDbContext = this.DbContextFacotry.Create())
            {
                IDbContext.BeginTransaction();
                try
                {
                    _pmPriceRepository = new PmPriceRepository(IDbContext);
                    var ptypeId = _pmPriceRepository.SavePtypeInfo(entity);
                    IDbContext.Commit();
                    // Runs only after a successful Commit and updates only this product's
                    // bas_ptype entry.
                    Config.BaseInfoCache.BaseInfoCacheSetting.SetCacheBaseInfo("bas_ptype", entity.Pid.ToString());
                    return ptypeId;
                }
                catch (Exception ex)
                {
                    IDbContext.Rollback();
                    throw new Exception(ex.Message);
                }
            }
        }
    }
}

using TelriDor.Web.Models.BaseInfoCache;

namespace TelriDor.Web.Config.BaseInfoCache
{
    /// <summary>
    /// This creates cache handlers per cache type and drives full or partial loads for a tenant.
    /// </summary>
    public interface IBaseInfoCacheFactory
    {
        /// <summary>
        /// 基础资料缓存初始化 进来时先设置缓存平台 tenantId等private属性
        /// 对配置里的所有基础资料表进行完整缓存和监视器初始化
        /// </summary>
        /// <param name="fullArgs"></param>
        void FullLoadTenantBaseInfoCache(BaseInfoCacheConfiguration fullArgs);

        /// <summary>
        /// This returns the handler registered for the given cache type name.
        /// </summary>
        IBaseCacheHandler CreateCacheHandler(string cacheType);

        /// <summary>
        /// 从数据库重新全量刷新
        /// </summary>
        /// <param name="arg"></param>
        /// <param name="baseInfoCacheTypes"></param>
        void RefreshPartCacheFromTable(BaseInfoCacheConfiguration arg, params BaseInfoCacheType[] baseInfoCacheTypes);

        /// <summary>
        /// 灌装一个单表的所有数据 且删除清理监视器
        /// </summary>
        /// <param name="fullArgs"></param>
        void FullRefreshCache(BaseInfoCacheConfiguration fullArgs);
    }
}

/*
 * Tenant provider base that ignores any injected cache manager and stores its entries in the
 * container's IMemoryCacheManager.
 */
using TelriDor.Web.FrameWorks.Caching;
using Galbenia.Dependency;
using Galbenia.Web.Caches;

namespace TelriDor.Web.Caches
{
    public abstract class MemoryTenantSettingProvider : TenantSettingProvider
    {
        public MemoryTenantSettingProvider(string _cacheName, IIocManager ioc, ICachesConfiguration _config) : base(_cacheName, ioc, ioc.Resolve<IMemoryCacheManager>(),_config)
        {

        }
    }
}

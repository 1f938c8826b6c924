/*
 * Installs the sales public library module: after the base install it registers this assembly's
 * convention-marked types with the IoC container, then configures two named Memeory caches.
 */
using Galbenia.Web.Caches;
using Galbenia.Web.Caches.Configuration;

using TelriDor.Web.FrameWorks.Modules;

using System;

namespace TelriDor.Web.BillPublicService
{
    /// <summary>
    /// 销售公共库
    /// </summary>
    public class TelriDorBillPublicServiceModules : AppModule
    {
        public override void Install()
        {
            base.Install();
            IocManager.RegisterAssemblyByConvention(GetType().Assembly); //注册本dll中所有带dependencyclass属性的类
            // Both caches use a 23-hour sliding expiry, so an entry is dropped only after 23 hours
            // without access, and each read extends its life.
            IocManager.Resolve<ICachingConfiguration>().Configure("grid_ConfigDataCache", CacheStoreType.Memeory.ToString(), init =>
            {
                init.DefaultSlidingExpireTime = TimeSpan.FromHours(23);
            });

            IocManager.Resolve<ICachingConfiguration>().Configure("Panel_ConfigDataCache", CacheStoreType.Memeory.ToString(), init =>
            {
                init.DefaultSlidingExpireTime = TimeSpan.FromHours(23);
            });

        }
    }
}

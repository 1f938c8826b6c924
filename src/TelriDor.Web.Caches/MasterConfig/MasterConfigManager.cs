/*
 * Caches the master database's FMD_SYSConfig table as one HashObject that maps each configkey to
 * its configvalue. GetData is overridden to key the entry by the master database name rather than
 * the tenant database name, so all tenants share a single entry, and Invalidate removes that same
 * key. Program level makes the cache name "Program_MasterConfigSetttingsProvider".
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Caching;
using Galbenia.Dependency;
using Galbenia.Web.Caches;
using System.Linq;

namespace TelriDor.Web.Caches.MasterConfig
{
    public class MasterConfigManager : TenantSettingProvider
	{

        public MasterConfigManager(IIocManager ioc, ICacheManager _cacheManager, ICachesConfiguration _config)
            : base(CacheConfigSettings.MasterConfigSettings_Name, ioc, _cacheManager,_config)
        {

        }

        //重写数据缓存KEY
        public override CacheDataResult GetData()
        {
            //租户的设置信息  缓存名称 CacheConfigSettings.MasterConfigSettings_Name
            var cache = cacheManager.GetCache(GetCacheName());
            // The cache is fetched before this check; a null configuration gives null without
            // loading.
            if (configuration == null)
            {
                return null;
            }
            var key = configuration.GetFxMasterDBName();

            if (key.IsNullOrWhiteSpace())
            {
                return null;
            }
            // The loader runs only when the master DB name key is missing from the cache.
            return (CacheDataResult)cache.Get(key, () =>
            {
                Log.DebugFormat("缓存-DigitConfigManager.GetData，database:{0}，ClassType:{1}", key, this.GetType());
                return ConvertDataBaseData();
            });
        }

        public override object GetDataBase(ICachesConfiguration config)
        {

            var re = new HashObject();

            IHashObjectList list = new HashObjectList();

            using (var db = IocInstance.Resolve<IDbContextFactory>().CreateFxMaster())
            {
                //电子账簿
                string strCmd = "SELECT configkey,configvalue FROM FMD_SYSConfig";

                list = db.Select(strCmd);
            }
            //电子账簿系统配置
            if (list.Count <= 0)
            {
                // An empty table gives null, so ConvertDataBaseData produces no CacheDataResult.
                return null;
            }
            list.ToList().ForEach(item =>
            {
                // Keys are trimmed and blank ones are skipped; when two rows trim to the same key,
                // the later row overwrites the earlier one.
                var key = item["configkey"].ToString().Trim();
                if (!key.IsNullOrWhiteSpace())
                {
                    re[key] = item["configvalue"];
                };
            });
            return re;
        }

        /// <summary>
        /// 清楚所有缓存
        /// </summary>
        public override void Invalidate()
        {
            var cache = cacheManager.GetCache(GetCacheName());
            if (cache == null)
            {
                return;
            }
            // Requires configuration to be set, since GetFxMasterDBName is called without a null
            // check.
            cache.Remove(configuration.GetFxMasterDBName());
        }

        public override ServerCacheLevel CacheLevel()
        {
            return ServerCacheLevel.Program;
        }

        public override string ClientCacheKey()
        {
            return ClientCacheKeyItems.FxMasterConfig.ToString();
        }
    }
}

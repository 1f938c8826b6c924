/*
 * Tenant-level provider that merges two sources into one HashObject. It copies every
 * subname/subvalue pair from the tenant's sys_sysdata table, then adds "ifvalidateaccount" with
 * the actived value looked up in the master FMD_AccountList for this DB name. It returns a
 * HashObject even when sys_sysdata is empty.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Caching;
using Galbenia.Dependency;
using Galbenia.Web.Caches;
using System.Linq;

namespace TelriDor.Web.Caches.SysDataProvider
{
    public class SysDataManager : TenantSettingProvider
	{
        public SysDataManager(IIocManager ioc, ICacheManager _cacheManager, ICachesConfiguration _config):base(CacheConfigSettings.SysDataSettingProvider_Name, ioc, _cacheManager, _config)
        {

        }

        public override object GetDataBase(ICachesConfiguration config)
        {

            var setting = new HashObject();
            //基础上的
            using (var db = iocManager.Resolve<IDbContextFactory>().Create(config.GetDBName()))
            {
                // Names are lowercased, so lookups must use lowercase keys; a null subname becomes
                // an empty-string key, and duplicate names keep the last row.
                db.Select("SELECT subname,subvalue FROM sys_sysdata").ToList().ForEach(item =>
                {
                    setting[item.GetValue("subname", string.Empty).ToLower()] = item["subvalue"];
                });
            }

            //FxMaser查账套是否可以登录
            using (var db = iocManager.Resolve<IDbContextFactory>().CreateFxMaster())
            {
                var parameters = new SqlDbParameters();
                parameters.Add("@dbname", config.GetDBName());
                var actived = db.ExecuteSingle<int>(0, "SELECT TOP 1 actived FROM FMD_AccountList where DBName=@dbname", parameters);
                // Written after the sys_sysdata rows, so it overrides any row whose lowercased
                // name is ifvalidateaccount.
                setting["ifvalidateaccount"]= actived;
            }

            return setting;

        }

        public override string ClientCacheKey()
        {
            return ClientCacheKeyItems.SysData.ToString();
        }
    }
}

/*
 * Loads the bill-name table of the current company database into a map keyed by billtype. The
 * TenantSettingProvider base caches that map per database name under the bill-name provider's
 * cache and stamps it with its load time. The base GetData calls GetDataBase only on a cache miss.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Caching;
using Galbenia.Dependency;
using Galbenia.Web.Caches;

namespace TelriDor.Web.Caches.BillName
{
    public class BillNameManager: TenantSettingProvider
	{
		public BillNameManager(IIocManager ioc,ICacheManager _cacheManager,ICachesConfiguration _config):base(CacheConfigSettings.BillNameProvider_Name, ioc, _cacheManager,_config)
		{

		}

        public override string ClientCacheKey()
        {
            // A literal key rather than a ClientCacheKeyItems value, so it must match the
            // browser-side name exactly.
            return "BillName";
        }

        public override object GetDataBase(ICachesConfiguration config)
        {
            var cmdText = @"select
                                                billtype
                                                ,billname,billmodule
                                                ,billmodulename
                                                ,sortid,indextable
                                                ,detailtable
                                                ,userdefineindextable
                                                ,userdefinedetailtable
                                                ,serialdetailtable
                                                from dbo.sys_billname ";
            // With no database name there is nothing to query, and returning null makes
            // ConvertDataBaseData produce no CacheDataResult.
            if (config.GetDBName().IsNullOrWhiteSpace())
            {
                return null;
            }

            using (var db = IocInstance.Resolve<IDbContextFactory>().Create(config.GetDBName()))
            {
                var rows = db.Select(cmdText);
                HashObject hash = new HashObject();
                // Each row object is stored as it is, so a cached entry carries every selected
                // column for that bill type.
                foreach (IHashObject item in rows)
                {
                    // Rows are keyed by billtype as text; a repeated billtype keeps the last row.
                    string key = item.GetValue<string>("billtype").ToString();
                    hash[key] = item;
                }
                return hash;
            }
        }
    }
}

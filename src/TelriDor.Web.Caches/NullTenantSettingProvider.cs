/*
 * A do-nothing tenant provider: it reports the Tenant level, has an empty client key and returns
 * null data, so the GetValue and GetVersion extensions fall back to their defaults.
 */
namespace TelriDor.Web.Caches
{
	public class NullTenantSettingProvider : ITenantSettingProvider
	{
        public ServerCacheLevel CacheLevel()
        {
            return ServerCacheLevel.Tenant;
        }

        public void Clear()
        {

		}


        public CacheDataResult GetData()
        {
            return null;
        }

        public void Invalidate()
        {

		}

        public void Invalidate(string dbName)
		{

        }

        public string ClientCacheKey()
        {
            return string.Empty;
        }
    }
}

/*
 * A do-nothing user provider that CacheManagerCenter.UserGettings returns when there is no
 * container or no IUserSettingProvider registration. GetData returns null, so GetValue and
 * GetVersion return their defaults, and every clear or invalidate call does nothing.
 */
namespace TelriDor.Web.Caches
{
	public class NullUserSettingProvider : IUserSettingProvider
	{
        public ServerCacheLevel CacheLevel()
        {
            return ServerCacheLevel.User;
        }

        public void Clear()
        {
		}

        public void Clear(string dbName)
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

        public void Invalidate(string dbName, string userID)
        {
        }

        public string ClientCacheKey()
        {
            return "";
        }
    }
}

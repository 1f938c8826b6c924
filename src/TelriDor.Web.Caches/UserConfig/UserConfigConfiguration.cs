/*
 * Describes the user-level client cache named UserConfig: CacheLevel() gives
 * ServerCacheLevel.User, ClientName() gives the constant Constants_Name, and IsWriteClient is true
 * on every instance.
 */
using TelriDor.Web.Caches.ClientCaches;

namespace TelriDor.Web.Caches.UserConfig
{
    public class UserConfigConfiguration: IUserClientCacheConfiguration
    {
        public const string Constants_Name = "UserConfig";
        #region IUserClientCacheConfiguration 成员

        public ServerCacheLevel CacheLevel()
        {
            return ServerCacheLevel.User;
        }

        public bool IsWriteClient
        {
            get { return true; }
        }

        public string ClientName()
        {
            return Constants_Name;
        } 

        #endregion
    }
}

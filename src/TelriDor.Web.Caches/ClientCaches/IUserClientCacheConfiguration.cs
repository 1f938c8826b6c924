/*
 * Describes a client cache by its name, its server cache level and whether it is written to the
 * client.
 */
namespace TelriDor.Web.Caches.ClientCaches
{
    public interface IUserClientCacheConfiguration
    {
        string ClientName();

        ServerCacheLevel CacheLevel();
        bool IsWriteClient { get; }
    }
}

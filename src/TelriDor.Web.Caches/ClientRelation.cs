/*
 * Pairs a setting provider with a client cache filter through two plain settable properties.
 */
namespace TelriDor.Web.Caches
{
    public  class ClientRelation
    {
        public ISettingProvider Provider { get; set; }

        public IClientCacheFilter ProviderFilter { get; set; }

    }

}

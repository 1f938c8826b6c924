namespace Galbenia.Web.Caches.Configuration
{
    /// <summary>
    /// Where a cache region is kept.
    /// </summary>
    public enum CacheStoreType
    {
        Memeory,
        Redis
    }
}

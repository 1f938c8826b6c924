namespace Galbenia.Web.Caches
{
    /// <summary>
    /// Where a cache store keeps its tables.
    /// </summary>
    public enum DataStoreType
    {
        Memory,
        Files,
        Memcached
    }
}

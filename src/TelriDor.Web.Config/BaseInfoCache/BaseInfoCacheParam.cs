namespace TelriDor.Web.Config.BaseInfoCache
{
    /// <summary>
    /// What one per-type base-info cache is built for: the tenant's cache key (the prefix of the
    /// cache name), the account's connection string, account id, goods-image root URL and the cache
    /// manager's prefix.
    /// </summary>
    public class BaseInfoCacheParam
    {
        public string CacheKey { get; set; }

        public string connectionString { get; set; }

        public int AccountId { get; set; }

        public string GoodsImg { get; set; }

        public string Prefix { get; set; }
    }
}

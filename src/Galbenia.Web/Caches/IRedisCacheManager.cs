namespace Galbenia.Web.Caches
{
    /// <summary>
    /// The cache regions kept in Redis (the program registers the manager).
    /// </summary>
    public interface IRedisCacheManager : ICacheManager
    {
    }
}

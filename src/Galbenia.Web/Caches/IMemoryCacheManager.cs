namespace Galbenia.Web.Caches
{
    /// <summary>
    /// The cache regions kept in this process's memory.
    /// </summary>
    public interface IMemoryCacheManager : ICacheManager
    {
    }
}

namespace Galbenia.Web.Script
{
    /// <summary>
    /// Keeps the data of a user's pagers between requests, by user and pager id.
    /// </summary>
    public interface IPagerDataSourceCacheProvider
    {
        void Add(string sessionID, string itemID, object data);

        object Get(string sessionID, string itemID);

        void Remove(string sessionID, string itemID);

        void Clear(string sessionID);

        void ClearAll();
    }
}

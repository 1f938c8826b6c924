namespace Galbenia.Web.Constants
{
    public static class GalbeniaConstants
    {
        /// <summary>
        /// The name under which a user's pager keeps its table: user + "_" + pager id.
        /// </summary>
        public static string GetDataTableName(string userIdentifier, string pagerId)
        {
            return userIdentifier + "_" + pagerId;
        }

        /// <summary>
        /// The cache key of a user's pager data source: user + "_" + item id.
        /// </summary>
        public static string GetPageDataSource_CacheKey(string userIdentifier, string itemId)
        {
            return userIdentifier + "_" + itemId;
        }
    }
}

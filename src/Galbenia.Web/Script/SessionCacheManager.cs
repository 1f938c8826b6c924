using System;
using System.Web;
using System.Web.Caching;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// Names the cache entries of a session's pager data ("__" + session id + "_" + item id).
    /// </summary>
    internal static class SessionCacheManager
    {
        public static string GetCacheKey(string sessionID, string itemID)
        {
            return "__" + sessionID + "_" + itemID;
        }

        /// <summary>
        /// The id of the current request's session, or null.
        /// </summary>
        public static string SessionID
        {
            get { return HttpContext.Current?.Session?.SessionID; }
        }

        /// <summary>
        /// How long an entry stays in an external store: 12 hours, as in the in-process cache.
        /// </summary>
        public static TimeSpan GetValidFor()
        {
            return TimeSpan.FromHours(12);
        }

        /// <summary>
        /// Removes the entry, and marks it removed for the rest of the request so it is not
        /// restored from an external store.
        /// </summary>
        public static void RemoveFromHttpContextCache(Cache cache, string cacheKey)
        {
            cache.Remove(cacheKey);
            var context = HttpContext.Current;
            if (context != null)
            {
                context.Items.Remove(cacheKey);
                context.Items[cacheKey + "_removed"] = true;
            }
        }
    }
}

/*
 * Lets old code call Items.Contains(key) on the Core items dictionary, answering through
 * ContainsKey.
 */
using System.Collections.Generic;

namespace System.Web
{
    /// <summary>
    /// 旧版 HttpContext.Items（IDictionary）的 Contains
    /// </summary>
    public static class HttpContextItemsExtensions
    {
        public static bool Contains(this IDictionary<object, object> items, object key)
        {
            return items.ContainsKey(key);
        }
    }
}

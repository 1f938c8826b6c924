/*
 * Keeps named values that follow the async flow, like a logical call context. Each name gets one
 * AsyncLocal slot shared by every flow, while the value in it is per flow, so a value set in a
 * caller is seen by awaited work started after it.
 */
using System.Collections.Concurrent;
using System.Threading;

namespace Galbenia.Web.Common
{
    public static class CallContext
    {
        private static ConcurrentDictionary<string, AsyncLocal<object>> state = new ConcurrentDictionary<string, AsyncLocal<object>>();
        public static void LogicalSetData(string name, object data) =>
            state.GetOrAdd(name, _ => new AsyncLocal<object>()).Value = data;
        /// <summary>
        /// Returns null for a name that was never set.
        /// </summary>
        public static object LogicalGetData(string name) =>
            state.TryGetValue(name, out AsyncLocal<object> data) ? data.Value : null;
    }
}

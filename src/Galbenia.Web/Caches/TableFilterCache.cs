using System.Collections.Concurrent;
using Galbenia.Web.Script.Internal;

namespace Galbenia.Web.Caches
{
    /// <summary>
    /// The sort and filter last applied to each pager's table, by table name.
    /// </summary>
    public static class TableFilterCache
    {
        private static readonly ConcurrentDictionary<string, _DataTableInfo> infos = new ConcurrentDictionary<string, _DataTableInfo>();

        public static _DataTableInfo GetInfo(string tableName)
        {
            return infos.GetOrAdd(tableName, name => new _DataTableInfo());
        }

        public static void RemoveInfo(string tableName)
        {
            infos.TryRemove(tableName, out _DataTableInfo info);
        }
    }
}

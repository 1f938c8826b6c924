using System;

namespace Galbenia.Web.Caches
{
    /// <summary>
    /// Stands in the cache for a table written to an external store; the table itself is
    /// reachable through TableReference until it is collected.
    /// </summary>
    internal sealed class DataTableCacheInfo
    {
        public WeakReference TableReference;
    }
}

using System;
using System.Collections.Concurrent;
using Galbenia.Web.Script;

namespace Galbenia.Web.Caches
{
    /// <summary>
    /// Keeps each user's pager data in this process's memory for 12 hours after it was stored.
    /// </summary>
    public class MemoryCacheProvider : IPagerDataSourceCacheProvider
    {
        private static readonly TimeSpan ValidFor = TimeSpan.FromHours(12);

        private readonly ConcurrentDictionary<string, ConcurrentDictionary<string, Entry>> sessions =
            new ConcurrentDictionary<string, ConcurrentDictionary<string, Entry>>();

        public void Add(string sessionID, string itemID, object data)
        {
            var items = this.sessions.GetOrAdd(sessionID ?? string.Empty, key => new ConcurrentDictionary<string, Entry>());
            items[itemID] = new Entry { Data = data, Expires = DateTime.Now.Add(ValidFor) };
        }

        public object Get(string sessionID, string itemID)
        {
            if (!this.sessions.TryGetValue(sessionID ?? string.Empty, out var items) || !items.TryGetValue(itemID, out Entry entry))
                return null;
            if (entry.Expires <= DateTime.Now)
            {
                items.TryRemove(itemID, out entry);
                return null;
            }
            return entry.Data;
        }

        public void Remove(string sessionID, string itemID)
        {
            if (this.sessions.TryGetValue(sessionID ?? string.Empty, out var items))
                items.TryRemove(itemID, out Entry entry);
        }

        public void Clear(string sessionID)
        {
            this.sessions.TryRemove(sessionID ?? string.Empty, out var items);
        }

        public void ClearAll()
        {
            this.sessions.Clear();
        }

        private sealed class Entry
        {
            public object Data;
            public DateTime Expires;
        }
    }
}

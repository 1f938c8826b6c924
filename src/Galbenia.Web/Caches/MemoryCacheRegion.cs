/*
 * Stores values in one dictionary under the region prefix plus the caller's key. Each entry tracks
 * its last read time, an optional sliding span and an optional absolute end. Expired entries are
 * dropped when read through GetOrDefault, and ExistsAllKey merely skips them. Get puts a factory
 * in front of GetOrDefault and caches only non-null results.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Galbenia.Web.Caches
{
    /// <summary>
    /// One region of MemoryCacheManager. A value expires when unread for its sliding time or
    /// past its absolute time; without either it stays until removed.
    /// </summary>
    public class MemoryCacheRegion : ICache
    {
        private readonly ConcurrentDictionary<string, Entry> entries = new ConcurrentDictionary<string, Entry>();
        private readonly string prefix;
        private readonly TimeSpan? defaultSlidingExpireTime;

        public MemoryCacheRegion(string name, string prefix, TimeSpan? defaultSlidingExpireTime)
        {
            this.Name = name;
            // A null prefix is stored as empty so key concatenation and the Substring in
            // ExistsAllKey work.
            this.prefix = prefix ?? string.Empty;
            this.defaultSlidingExpireTime = defaultSlidingExpireTime;
        }

        public string Name { get; private set; }

        public ICollection<string> ExistsAllKey
        {
            // Keys come back without the prefix; expired entries stay in the dictionary and are
            // only hidden.
            get { return this.entries.Where(e => !e.Value.IsExpired).Select(e => e.Key.Substring(this.prefix.Length)).ToList(); }
        }

        public object GetOrDefault(string key)
        {
            if (!this.entries.TryGetValue(this.prefix + key, out Entry entry))
                return null;
            // A null return can't tell a missing key from an expired one or from a stored null.
            if (entry.IsExpired)
            {
                this.entries.TryRemove(this.prefix + key, out entry);
                return null;
            }
            // Refreshing LastRead here is what makes sliding expiry slide.
            entry.LastRead = DateTime.Now;
            return entry.Value;
        }

        public object Get(string key, Func<object> factory)
        {
            object value = this.GetOrDefault(key);
            // A stored null looks like a miss, so the factory runs again, and a null factory
            // result is not cached.
            if (value == null && factory != null)
            {
                value = factory();
                if (value != null)
                    this.Set(key, value);
            }
            return value;
        }

        public void Set<T>(string key, T value, TimeSpan? slidingExpireTime = null, TimeSpan? absoluteExpireTime = null)
        {
            // Example with a default sliding time of 20 minutes: Set(k, v) gets a 20-minute
            // sliding expiry. Set(k, v, absoluteExpireTime: 5 min) gets only a 5-minute absolute
            // end. Passing both keeps both, and whichever ends first expires the entry.
            this.entries[this.prefix + key] = new Entry
            {
                Value = value,
                LastRead = DateTime.Now,
                Sliding = slidingExpireTime ?? (absoluteExpireTime == null ? this.defaultSlidingExpireTime : null),
                Expires = absoluteExpireTime == null ? (DateTime?)null : DateTime.Now.Add(absoluteExpireTime.Value)
            };
        }

        public void Remove(string key)
        {
            this.entries.TryRemove(this.prefix + key, out Entry entry);
        }

        public Task RemoveAsync(string key)
        {
            this.Remove(key);
            return Task.CompletedTask;
        }

        public void Clear()
        {
            this.entries.Clear();
        }

        private sealed class Entry
        {
            public object Value;
            public DateTime LastRead;
            public TimeSpan? Sliding;
            public DateTime? Expires;

            public bool IsExpired
            {
                get
                {
                    DateTime now = DateTime.Now;
                    // Either limit alone is enough, and reaching the limit exactly counts as
                    // expired.
                    return (this.Expires != null && now >= this.Expires.Value) || (this.Sliding != null && now - this.LastRead >= this.Sliding.Value);
                }
            }
        }
    }
}

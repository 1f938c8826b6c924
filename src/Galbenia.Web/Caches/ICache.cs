using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Galbenia.Web.Caches
{
    /// <summary>
    /// A named region of cached values.
    /// </summary>
    public interface ICache
    {
        string Name { get; }

        /// <summary>
        /// The keys the region holds.
        /// </summary>
        ICollection<string> ExistsAllKey { get; }

        /// <summary>
        /// The value under key; when there is none, the factory's value (kept unless null).
        /// </summary>
        object Get(string key, Func<object> factory);

        object GetOrDefault(string key);

        void Set<T>(string key, T value, TimeSpan? slidingExpireTime = null, TimeSpan? absoluteExpireTime = null);

        void Remove(string key);

        Task RemoveAsync(string key);

        void Clear();
    }
}

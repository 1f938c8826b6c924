using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Galbenia.Web.Localization
{
    /// <summary>
    /// A cache of <see cref="System.Resources.ResourceManager"/> resource names which are available as key/value pairs.
    /// </summary>
    public class ResourceNamesCache : IResourceNamesCache
    {
        /// <summary>
        /// Shared across localizers; keys are built by the callers and must be unique for each
        /// culture and resource set.
        /// </summary>
        private readonly ConcurrentDictionary<string, IList<string>> _cache =
            new ConcurrentDictionary<string, IList<string>>();

        /// <inheritdoc />
        public IList<string> GetOrAdd(
            string name,
            Func<string, IList<string>> valueFactory)
        {
            // Under concurrency the factory may run more than once for a name, but only one result
            // is stored.
            return _cache.GetOrAdd(name, valueFactory);
        }
    }
}

/*
 * Lists the string keys of a ResourceManager's resource set for one culture. Each list is cached
 * in the shared IResourceNamesCache under a key built from the culture, the resource base name and
 * the assembly.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Galbenia.Web.Localization;

namespace Galbenia.Web.Localization
{
    internal class ResourceManagerStringProvider : IResourceStringProvider
    {
        private readonly IResourceNamesCache _resourceNamesCache;
        private readonly ResourceManager _resourceManager;
        private readonly Assembly _assembly;
        private readonly string _resourceBaseName;

        public ResourceManagerStringProvider(IResourceNamesCache resourceCache, ResourceManager resourceManager, Assembly assembly, string baseName)
        {
            _resourceManager = resourceManager;
            _resourceNamesCache = resourceCache;
            _assembly = assembly;
            _resourceBaseName = baseName;
        }

        private string GetResourceCacheKey(CultureInfo culture)
        {
            var baseName = _resourceManager.BaseName;
            return $"Culture={culture.Name};resourceName={baseName};Assembly={_assembly.FullName}";
        }

        /// <summary>
        /// Used only for the error message: base name "App.Strings" with culture "fr-FR" gives
        /// "App.Strings.fr-FR.resources", and the invariant culture gives "App.Strings.resources".
        /// </summary>
        private string GetResourceName(CultureInfo culture)
        {
            var baseName = _resourceBaseName;
            if (!string.IsNullOrEmpty(culture.Name))
            {
                baseName = baseName + '.' + culture.Name;
            }
            baseName += ".resources";
            return baseName;
        }
        public IList<string> GetAllResourceStrings(CultureInfo culture, bool throwOnMissing)
        {
            var cultureCacheKey = GetResourceCacheKey(culture);

            return _resourceNamesCache.GetOrAdd(cultureCacheKey, (key) =>
            {
               // Parent cultures are not tried, so only the exact culture's set counts. A null
               // result is cached like any other, so later calls with the same key return null
               // without looking again.
               var resourceSet = _resourceManager.GetResourceSet(culture, true, false);

                if (resourceSet == null)
                {
                    if (throwOnMissing)
                    {
                        throw new MissingManifestResourceException("The manifest '" + GetResourceName(culture) + "' was not found.");
                    }
                    return null;
                }

               var result = new List<string>();
                foreach (System.Collections.DictionaryEntry entry in resourceSet)
                {
                    // Only entries whose key is exactly of type string are listed.
                    if (entry.Key.GetType() == typeof (string))
                    {
                        result.Add(entry.Key.ToString());
                    }
                }
                return result;
            });
                
        }
    }
}

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace Galbenia.Web.Localization
{
    /// <summary>
    /// Looks strings up through a ResourceManager in the configured culture, caching name and
    /// culture pairs whose manifest is missing.
    /// </summary>
    public class ResourceManagerStringLocalizer : IStringLocalizer
    {
        private readonly IResourceNamesCache _resourceNamesCache;
        private readonly ResourceManager _resourceManager;
        private readonly IResourceStringProvider _resourceStringProvider;
        private readonly string _resourceBaseName;
        private readonly CultureOptions _localizationOptions;

        /// <summary>
        /// Creates a new <see cref="ResourceManagerStringLocalizer"/>.
        /// </summary>
        /// <param name="resourceManager">The <see cref="ResourceManager"/> to read strings from.</param>
        /// <param name="resourceAssembly">The <see cref="Assembly"/> that contains the strings as embedded resources.</param>
        /// <param name="baseName">The base name of the embedded resource that contains the strings.</param>
        public ResourceManagerStringLocalizer(
            ResourceManager resourceManager,
            Assembly resourceAssembly,
            string baseName,
            IResourceNamesCache resourceNamesCache,
            CultureOptions cultureOptions)
            : this(
                resourceManager,
                new AssemblyWrapper(resourceAssembly),
                baseName,
                resourceNamesCache,
                cultureOptions)
        { }

        /// <summary>
        /// Creates a new <see cref="ResourceManagerStringLocalizer"/>.
        /// </summary>
        /// <param name="resourceManager">The <see cref="ResourceManager"/> to read strings from.</param>
        /// <param name="resourceAssemblyWrapper">The <see cref="AssemblyWrapper"/> that contains the strings as embedded resources.</param>
        /// <param name="baseName">The base name of the embedded resource that contains the strings.</param>
        internal ResourceManagerStringLocalizer(
            ResourceManager resourceManager,
            AssemblyWrapper resourceAssemblyWrapper,
            string baseName,
            IResourceNamesCache resourceNamesCache,
            CultureOptions localizationOptions)
            : this(resourceManager,
                  new ResourceManagerStringProvider(
                      resourceNamesCache,
                      resourceManager,
                      resourceAssemblyWrapper.Assembly,
                      baseName),
                  baseName,
                  resourceNamesCache,
                  localizationOptions)
        { }

        /// <summary>
        /// Creates a new <see cref="ResourceManagerStringLocalizer"/>.
        /// </summary>
        /// <param name="resourceManager">The <see cref="ResourceManager"/> to read strings from.</param>
        /// <param name="resourceStringProvider">The <see cref="ResourceManager"/> implementation to read strings from.</param>
        /// <param name="baseName">The base name of the embedded resource that contains the strings.</param>
        internal ResourceManagerStringLocalizer(
            ResourceManager resourceManager,
            IResourceStringProvider resourceStringProvider,
            string baseName,
            IResourceNamesCache resourceNamesCache,
            CultureOptions localizationOptions)
        {
            if (resourceManager == null)
            {
                throw new ArgumentNullException(nameof(resourceManager));
            }

            if (resourceStringProvider == null)
            {
                throw new ArgumentNullException(nameof(resourceStringProvider));
            }

            if (baseName == null)
            {
                throw new ArgumentNullException(nameof(baseName));
            }

            if (resourceNamesCache == null)
            {
                throw new ArgumentNullException(nameof(resourceNamesCache));
            }
            _resourceStringProvider = resourceStringProvider;
            _resourceManager = resourceManager;
            // Always true here after the null checks above; lookups are case-insensitive, so
            // "Save" and "save" resolve to the same resource.
            if (_resourceManager != null)
            {
                _resourceManager.IgnoreCase = true;
            }
            _resourceBaseName = baseName;
            _resourceNamesCache = resourceNamesCache;
            // Not null-checked; a null value makes CurrentCulture return null.
            this._localizationOptions = localizationOptions;
        }
        /// <summary>
        /// Values are unused; only the presence of a key matters.
        /// </summary>
        private readonly ConcurrentDictionary<string, object> _missingManifestCache = new ConcurrentDictionary<string, object>();

        /// <inheritdoc />
        public virtual LocalizedString this[string name]
        {
            get
            {
                if (name == null)
                {
                    throw new ArgumentNullException(nameof(name));
                }

                var value = GetStringSafely(name, null);
                // An empty or whitespace translation still counts as not found, but the empty
                // value is kept rather than replaced by the name.
                return new LocalizedString(name, value ?? name, string.IsNullOrWhiteSpace(value), _resourceBaseName);
            }
        }
        private CultureInfo CurrentCulture()
        {
            if (_localizationOptions != null)
            {
                // A new CultureInfo is built on every lookup; an unknown culture name throws
                // CultureNotFoundException.
                return new CultureInfo(_localizationOptions.Culture);
            }
            return null;
        }
        /// <inheritdoc />
        public virtual LocalizedString this[string name, params object[] arguments]
        {
            get
            {
                if (name == null)
                {
                    throw new ArgumentNullException(nameof(name));
                }
                var value = GetStringSafely(name, null);
                // When culture options are null, formatting falls back to the thread culture; the
                // lookup itself still fails inside GetStringSafely.
                var format = string.Format(CurrentCulture() ?? CultureInfo.CurrentCulture, value ?? name, arguments);
                // Unlike the single-argument indexer, an empty translation counts as found here.
                return new LocalizedString(name, format, resourceNotFound: value == null, searchedLocation: _resourceBaseName);
            }
        }

        /// <inheritdoc />
        public virtual IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures)
        {
            // Throws ArgumentNullException from the overload when culture options are null.
            return GetAllStrings(includeParentCultures, CurrentCulture());
        }

        protected IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures, CultureInfo culture)
        {
            if (culture == null)
            {
                throw new ArgumentNullException(nameof(culture));
            }

            // Without parent cultures, a missing manifest throws; with them, missing levels are
            // skipped.
            var resourceNames = includeParentCultures
                ? GetResourceNamesFromCultureHierarchy(culture)
                : _resourceStringProvider.GetAllResourceStrings(culture, throwOnMissing: true);

            foreach (var name in resourceNames ?? Enumerable.Empty<string>())
            {
                var value = GetStringSafely(name, culture);
                yield return new LocalizedString(name, value ?? name, resourceNotFound: value == null, searchedLocation: _resourceBaseName);
            }
        }

        /// <summary>
        /// Gets the string resource with the given name for the given culture, or for the configured
        /// culture when none is given. If the resource manifest is missing, this method returns null.
        /// </summary>
        /// <param name="culture">The <see cref="CultureInfo"/> to get the string for.</param>
        /// <param name="name">The name of the string resource.</param>
        /// <returns>The string resource, or null.</returns>
        protected string GetStringSafely(string name, CultureInfo culture)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }
            culture = culture ?? CurrentCulture();
            // For example name "Save" with culture zh-CN gives the key "name=Save&culture=zh-CN".
            var cacheKey = $"name={name}&culture={culture.Name}";
            // Once a name and culture pair has hit a missing manifest, later calls return null
            // without asking the ResourceManager again.
            if (_missingManifestCache.ContainsKey(cacheKey))
            {
                return null;
            }

            try
            {
                // Other exceptions are not caught and reach the caller.
                return _resourceManager.GetString(name, culture);
            }
            catch (MissingManifestResourceException)
            {
                _missingManifestCache.TryAdd(cacheKey, null);
                return null;
            }
        }

        private IEnumerable<string> GetResourceNamesFromCultureHierarchy(CultureInfo startingCulture)
        {
            var currentCulture = startingCulture;
            // A HashSet keeps one copy of a name defined in both a culture and its parent.
            var resourceNames = new HashSet<string>();
            var hasAnyCultures = false;

            while (true)
            {
                var cultureResourceNames = _resourceStringProvider.GetAllResourceStrings(currentCulture, throwOnMissing: false);
                if (cultureResourceNames != null)
                {
                    foreach (var resourceName in cultureResourceNames)
                    {
                        resourceNames.Add(resourceName);
                    }
                    hasAnyCultures = true;
                }
                // The invariant culture is its own parent, so the walk ends there; for example
                // zh-CN, then zh-Hans, then invariant.
                if (currentCulture == currentCulture.Parent)
                {
                    break;
                }
                currentCulture = currentCulture.Parent;
            }

            // Throws only when no level of the hierarchy had a manifest at all.
            if (!hasAnyCultures)
            {
                throw new MissingManifestResourceException("No manifests exist for the current culture.");
            }
            return resourceNames;
        }
    }
}

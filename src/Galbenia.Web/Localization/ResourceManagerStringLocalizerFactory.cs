/*
 * Creates string localizers backed by ResourceManager. A type, or a base name plus an assembly
 * name, becomes a manifest resource base name built from the assembly's root namespace, a
 * resources folder path written with dots, and the remaining type or resource name. The folder
 * comes from a ResourceLocationAttribute on the assembly when present, otherwise from the
 * configured ResourcesPath. Localizers are cached per factory instance, and all of them share one
 * resource-names cache.
 */
using Galbenia.Web.Localization;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Resources;

namespace Galbenia.Web.Localization
{
    /// <summary>
    /// Represents a default factory which creates an <see cref="IStringLocalizer"/> instance.
    /// </summary>
    public class ResourceManagerStringLocalizerFactory : IStringLocalizerFactory
    {
        /// <summary>
        /// Null when no options are given. Otherwise it holds the configured path with separators
        /// turned into dots plus a trailing dot, so "Resources/Shared" becomes "Resources.Shared.".
        /// </summary>
        private readonly string _resourcesRelativePath;
        private readonly LocalizationOptions localizationOptions;
        /// <summary>
        /// Creates a new <see cref="ResourceManagerStringLocalizerFactory"/>.
        /// </summary>
        public ResourceManagerStringLocalizerFactory():this(null)
        {

        }
        /// <summary>
        /// One instance shared by every localizer this factory creates, so the resource names for a
        /// given culture, base name and assembly are listed once.
        /// </summary>
        private readonly IResourceNamesCache _resourceNamesCache = new ResourceNamesCache();
        private readonly ConcurrentDictionary<string, ResourceManagerStringLocalizer> _localizerCache =new ConcurrentDictionary<string, ResourceManagerStringLocalizer>();

        /// <summary>
        /// Creates a new <see cref="ResourceManagerStringLocalizerFactory"/>.
        /// </summary>
        public ResourceManagerStringLocalizerFactory(LocalizationOptions defaultLocalizationOptions)
        {
            localizationOptions = defaultLocalizationOptions;
            if (defaultLocalizationOptions != null)
            {
                _resourcesRelativePath = localizationOptions.ResourcesPath ?? string.Empty;
            }
            if (!string.IsNullOrEmpty(_resourcesRelativePath))
            {
                _resourcesRelativePath =
                    _resourcesRelativePath
                        .Replace(Path.AltDirectorySeparatorChar, '.')
                        .Replace(Path.DirectorySeparatorChar, '.') +
                    ".";
            }
        }

        /// <inheritdoc />
        protected virtual string GetResourcePrefix(TypeInfo typeInfo)
        {
            if (typeInfo == null)
            {
                throw new ArgumentNullException(nameof(typeInfo));
            }

            // Example: root namespace "App", resources path "Resources." and type "App.Pages.Home"
            // give "App.Resources.Pages.Home".
            return GetResourcePrefix(
                typeInfo,
                GetRootNamespace(typeInfo.Assembly),
                GetResourcePath(typeInfo.Assembly));
        }

        /// <inheritdoc />
        protected virtual string GetResourcePrefix(
            TypeInfo typeInfo,
            string baseNamespace,
            string resourcesRelativePath)
        {
            if (typeInfo == null)
            {
                throw new ArgumentNullException(nameof(typeInfo));
            }

            if (string.IsNullOrEmpty(baseNamespace))
            {
                throw new ArgumentNullException(nameof(baseNamespace));
            }

            if (string.IsNullOrEmpty(typeInfo.FullName))
            {
                throw new ArgumentException($"Type '{typeInfo}' must have a non-null type name.");
            }

            // With no resources path, the type's full name is used as is. Otherwise the base
            // namespace prefix is removed from the type name before the path is inserted, and a
            // type outside that namespace keeps its full name after the path.
            if (string.IsNullOrEmpty(resourcesRelativePath))
            {
                return typeInfo.FullName;
            }
            else
            {
                return
                    baseNamespace +
                    "." +
                    resourcesRelativePath +
                    TrimPrefix(typeInfo.FullName, baseNamespace + ".");
            }
        }

        /// <inheritdoc />
        protected virtual string GetResourcePrefix(string baseResourceName, string baseNamespace)
        {
            if (string.IsNullOrEmpty(baseResourceName))
            {
                throw new ArgumentNullException(nameof(baseResourceName));
            }

            if (string.IsNullOrEmpty(baseNamespace))
            {
                throw new ArgumentNullException(nameof(baseNamespace));
            }

            // The base namespace doubles as the name of the assembly to load. Unlike the
            // type-based overload, an empty path still produces the root namespace plus the
            // trimmed name, so "App.Shared" with namespace "App" and no path becomes "App.Shared".
            var assembly = Assembly.Load(new AssemblyName(baseNamespace));
            var rootNamespace = GetRootNamespace(assembly);
            var resourcesRelativePath = GetResourcePath(assembly);
            baseResourceName = rootNamespace + "." + resourcesRelativePath + TrimPrefix(baseResourceName, baseNamespace + ".");
            return baseResourceName;
        }

        /// <inheritdoc />
        public IStringLocalizer Create(Type resourceSource, CultureOptions options)
        {
            if (resourceSource == null)
            {
                throw new ArgumentNullException(nameof(resourceSource));
            }

            // A null options value still forms a key ending in "C=", which every call without a
            // culture shares.
            var typeInfo = resourceSource.GetTypeInfo();
            var baseName = GetResourcePrefix(typeInfo);
            var assembly = typeInfo.Assembly;

            // Localizers are cached by resource prefix and culture, since a cached localizer keeps
            // the options it was built with.
            return _localizerCache.GetOrAdd($"{baseName},C={options?.Culture}", _ => CreateResourceManagerStringLocalizer(assembly, baseName, options));
        }

        /// <inheritdoc />
        public IStringLocalizer Create(string baseName, string location,CultureOptions options)
        {
            if (baseName == null)
            {
                throw new ArgumentNullException(nameof(baseName));
            }

            if (location == null)
            {
                throw new ArgumentNullException(nameof(location));
            }

            // The key joins base name, location and culture so that the same base name in two
            // assemblies or for two cultures gets separate localizers.
            return _localizerCache.GetOrAdd($"B={baseName},L={location},C={options?.Culture}", _ =>
            {
                // The assembly load and the prefix calculation run only when the key is not cached
                // yet. The prefix uses location as the base namespace.
                var assembly = Assembly.Load(new AssemblyName(location));
                baseName = GetResourcePrefix(baseName, location);
                return CreateResourceManagerStringLocalizer(assembly, baseName, options);
            });
        }

        /// <summary>
        /// Creates a resource manager for the given baseName and assembly.
        /// </summary>
        /// <param name="assembly">Assembly name.</param>
        /// <param name="baseName">Type basename.</param>
        /// <returns>Resource Manager.</returns>
        protected virtual ResourceManagerStringLocalizer CreateResourceManagerStringLocalizer(
            Assembly assembly,
            string baseName, CultureOptions options)
        {
            // Each localizer gets its own ResourceManager for the base name and assembly, together
            // with the factory's shared names cache.
            return new ResourceManagerStringLocalizer(
                    new ResourceManager(baseName, assembly),
                    assembly,
                    baseName,
                    _resourceNamesCache,
                    options);
        }

        /// <inheritdoc />
        protected virtual string GetResourcePrefix(string location, string baseName, string resourceLocation)
        {
            // Plain concatenation with no checks: location "App", resourceLocation "Res." and base
            // name "App.Home" give "App.Res.Home".
            return location + "." + resourceLocation + TrimPrefix(baseName, location + ".");
        }

        /// <inheritdoc />
        protected virtual ResourceLocationAttribute GetResourceLocationAttribute(Assembly assembly)
        {
            return assembly.GetCustomAttribute<ResourceLocationAttribute>();
        }

        /// <inheritdoc />
        protected virtual RootNamespaceAttribute GetRootNamespaceAttribute(Assembly assembly)
        {
            return assembly.GetCustomAttribute<RootNamespaceAttribute>();
        }

        private string GetRootNamespace(Assembly assembly)
        {
            var rootNamespace = GetRootNamespaceAttribute(assembly);
            // Falls back to the assembly's simple name when no RootNamespaceAttribute is present.
            return rootNamespace == null ? assembly.GetName().Name : rootNamespace.RootNamespace;
        }

        private string GetResourcePath(Assembly assembly)
        {
            var resourceLocationAttribute = GetResourceLocationAttribute(assembly);
            // An assembly's ResourceLocationAttribute wins over the configured path and gets its
            // own trailing dot. With neither, the result is empty.
            var result = (resourceLocationAttribute == null ? _resourcesRelativePath : resourceLocationAttribute.ResourceLocation + ".") ?? "";
            return result.Replace(Path.DirectorySeparatorChar, '.').Replace(Path.AltDirectorySeparatorChar, '.');
        }

        private static string TrimPrefix(string name, string prefix)
        {
            // The match is ordinal and case-sensitive, and a name without the prefix is returned
            // unchanged.
            if (name.StartsWith(prefix, StringComparison.Ordinal))
            {
                return name.Substring(prefix.Length);
            }
            return name;
        }
    }
}

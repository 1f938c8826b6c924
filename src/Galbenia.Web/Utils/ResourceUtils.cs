using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;

namespace Galbenia.Web.Utils
{
    /// <summary>
    /// 程序集与嵌入资源的载入
    /// </summary>
    public static class ResourceUtils
    {
        private static readonly ConcurrentDictionary<string, AssemblyLoadContext> extendContexts = new ConcurrentDictionary<string, AssemblyLoadContext>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// 按名称取程序集：已载入的，能按名称载入的，或程序目录下 名称.dll
        /// </summary>
        /// <summary>
        /// The assembly that holds a page's class: the one the path names, else the loaded one that holds
        /// it (the ERP's parts are built into one library, so a part's path names its namespace)
        /// </summary>
        public static string AssemblyOf(string typeName, string assemblyName)
        {
            if (GetAssembly(assemblyName)?.GetType(typeName, false, true) != null) return assemblyName;
            var holder = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => !a.IsDynamic && a.GetType(typeName, false, true) != null);
            return holder?.GetName().Name ?? assemblyName;
        }

        public static Assembly GetAssembly(string assemblyName)
        {
            var loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => string.Equals(a.GetName().Name, assemblyName, StringComparison.OrdinalIgnoreCase));
            if (loaded != null) return loaded;
            try
            {
                return Assembly.Load(new AssemblyName(assemblyName));
            }
            catch (FileNotFoundException)
            {
                string file = Path.Combine(AppContext.BaseDirectory, assemblyName + ".dll");
                return File.Exists(file) ? Assembly.LoadFrom(file) : null;
            }
        }

        /// <summary>
        /// 在可卸载的载入上下文中载入插件程序集
        /// </summary>
        public static Assembly LoadExtendAssemblyByPath(string path)
        {
            string fullPath = Path.GetFullPath(path);
            var context = extendContexts.GetOrAdd(fullPath, p =>
            {
                var pluginContext = new AssemblyLoadContext(p, true);
                // What the host does not hold (the plug-in's own libraries) is read from the
                // plug-in's folder; the host's assemblies (Galbenia...) stay shared.
                pluginContext.Resolving += (ctx, name) =>
                {
                    string file = Path.Combine(Path.GetDirectoryName(p), name.Name + ".dll");
                    return File.Exists(file) ? ctx.LoadFromAssemblyPath(file) : null;
                };
                return pluginContext;
            });
            var loaded = context.Assemblies.FirstOrDefault();
            return loaded ?? context.LoadFromAssemblyPath(fullPath);
        }

        public static void UnLoadExtendAssemblyByPath(string path)
        {
            if (extendContexts.TryRemove(Path.GetFullPath(path), out AssemblyLoadContext context))
            {
                context.Unload();
            }
        }

        /// <summary>
        /// 按类全名在插件程序集和已载入程序集中找类型
        /// </summary>
        public static Type GetPluginClassType(string typeName)
        {
            foreach (var assembly in extendContexts.Values.SelectMany(c => c.Assemblies).Concat(AppDomain.CurrentDomain.GetAssemblies()))
            {
                Type type = assembly.GetType(typeName, false, true);
                if (type != null) return type;
            }
            return null;
        }

        /// <summary>
        /// 取嵌入资源，resourcePath 为 "程序集名/目录/文件"；找不到时为 null
        /// </summary>
        public static Stream LoadResourceStream(Assembly assembly, string resourcePath)
        {
            if (assembly == null) return null;
            string name = resourcePath.Replace('/', '.').Replace('\\', '.');
            string found = assembly.GetManifestResourceNames().FirstOrDefault(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
            return found == null ? null : assembly.GetManifestResourceStream(found);
        }
    }
}

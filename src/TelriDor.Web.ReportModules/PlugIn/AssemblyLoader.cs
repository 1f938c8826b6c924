/*
 * Loads one plug-in assembly from a file and answers reflection queries about it. It derives from
 * MarshalByRefObject, so callers in another application domain can use it through a proxy.
 * LoadAssembly must run first, because every other method reads the Assembly field.
 * GetPluginModulerInfo and GetMenuKey both pick the first type that passes IsAppPlugInModule and
 * that also carries PlugInStartupAttribute.
 */
using Galbenia.CalbeLix.Extensioins.PlugIn;
using Galbenia.Web.Script;
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace TelriDor.Web.ReportModules.PlugIn
{
    public class AssemblyLoader : MarshalByRefObject
    {
        private Assembly Assembly;

        internal void LoadAssembly(string path)
        {
            // A missing file throws before any load, even when an assembly is already held.
            if(!File.Exists(path))
            {
                throw new ArgumentException("路径不存在: " + path);
            }
            // Only the first load is kept, so a later call with a different path still returns the
            // first assembly's data.
            if (Assembly==null)
            {
                Assembly = Assembly.LoadFrom(path);
            }
        }

        public HashObject GetPluginModulerInfo()
        {
            var returnObj = new HashObject();
            Type type = Assembly.GetTypes()?.Where(type => IsAppPlugInModule(type)).FirstOrDefault();
            if (type == null) return null;
            PlugInStartupAttribute instance = type.GetCustomAttribute<PlugInStartupAttribute>();
            if (instance==null) return null;
            var maindllname = Assembly.GetName().Name;
            // Only the assembly's simple name is returned; nothing is read from the attribute
            // here.
            returnObj["maindllname"] = maindllname;
            return returnObj;
        }

        public string GetMenuKey()
        {
            Type type = Assembly.GetTypes()?.Where(type => IsAppPlugInModule(type)).FirstOrDefault();
            // Returns an empty string rather than null when no module type or attribute is found.
            if (type == null) return "";
            PlugInStartupAttribute instance = type.GetCustomAttribute<PlugInStartupAttribute>();
            if (instance == null) return "";
            return instance.PlugInStartupName;
        }

        public Type[] GetTypes()
        {
            return Assembly.GetTypes();
        }
        public Type GetDllType(string typeName)
        {
            // With throwOnError set, an unknown name throws instead of returning null.
            return Assembly.GetType(typeName, throwOnError: true);
        }

        public Stream GetResourceStream(string name)
        {
            return Assembly.GetManifestResourceStream(name);
        }

        private bool IsAppPlugInModule(Type type)
        {
            var typeInfo = type.GetTypeInfo();
            // With inherit set to true, the attribute also counts when it is declared on a base
            // class.
            return type.IsDefined(typeof(PlugInStartupAttribute), true)
                && typeInfo.IsClass
                && !typeInfo.IsAbstract
                && !typeInfo.IsGenericType
                && typeof(PlugInModule).IsAssignableFrom(type);
        }
    }
}

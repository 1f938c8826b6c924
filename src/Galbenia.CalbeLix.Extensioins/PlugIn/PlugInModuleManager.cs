/*
 * Finds, installs and removes plug-in modules. Initialize loads each assembly named in the
 * configured path map and picks its startup type. It records that type in PlugIns under the
 * attribute's name. Install then calls Install on each recorded type, and Dispose calls UnInstall
 * on each and empties PlugIns. The RunTime methods do the same for one assembly, given by name or
 * path, without touching PlugIns. Each install or uninstall creates a new module instance and a
 * new configuration.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Galbenia.Dependency;
using Galbenia.Web.Utils;
using Galbenia.Logging;
using Galbenia.Web.Configuration;


namespace Galbenia.CalbeLix.Extensioins.PlugIn
{
	public class PlugInModuleManager : IPlugInModuleManager
	{
		/// <summary>
		/// 依赖注入容器
		/// </summary>
		public IIocManager IocManager { get; private set; }

		public PlugInModuleManager(IIocManager iocManager)
		{
			IocManager = iocManager;
			PlugIns = new ConcurrentDictionary<string, StartUpModel>();
		}

		/// <summary>
		/// 已初始化的集合
		/// </summary>
		public ConcurrentDictionary<string, StartUpModel> PlugIns { get; private set; }

		public void Initialize()
		{
			// The keys of the path map are only iterated; each value is passed on as the assembly
			// name to load.
			Hashtable pathMap = GetPathMap;
			if (pathMap == null || pathMap.Count <= 0)return;
			foreach (string name in pathMap.Keys)
			{
				string value = pathMap[name].ToString();
				Type plugInModuleType = getPlugInStartupModule(value);
				if (plugInModuleType == null)
				{
					continue;
				}

				PlugInStartupAttribute plugInStartupAttribute = plugInModuleType.GetCustomAttribute<PlugInStartupAttribute>();
				if (plugInStartupAttribute == null)
				{
					continue;
				}
				var model = new StartUpModel()
				{
					PlugInName = plugInStartupAttribute.PlugInStartupName,
					PlugInType = plugInModuleType
				};
				// Attributes that share a name collide here, and the later entry in the
				// Hashtable's undefined enumeration order replaces the earlier one.
				PlugIns.AddOrUpdate(plugInStartupAttribute.PlugInStartupName, k => model, (k, v) => model);
			}

		}
		/// <summary>
		/// Installs the startup module of the named assembly at once and returns the plug-in name.
		/// It returns an empty string when no qualifying type or attribute is found.
		/// </summary>
		public string RunTimeAddModule(string assemblyValue)
		{
			Type plugInModuleType = getPlugInStartupModule(assemblyValue);
			if (plugInModuleType == null)return "";
			PlugInStartupAttribute plugInStartupAttribute = plugInModuleType.GetCustomAttribute<PlugInStartupAttribute>();
			if (plugInStartupAttribute == null)return "";

			// CreateInstance needs a public parameterless constructor; the as-cast yields null for
			// any type that is not a PlugInModule, and the ?. then skips Install.
			var plugInModule = Activator.CreateInstance(plugInModuleType) as PlugInModule;
			IPlugInModuleConfiguration plugConfiguration =
									new PlugInModuleConfiguration(IocManager, plugInStartupAttribute.PlugInStartupName);
			plugInModule?.Install(plugConfiguration);

			return plugInStartupAttribute.PlugInStartupName;
		}

		public string RunTimeAddModuleByPath(string path)
		{
			Type plugInModuleType = getPlugInStartupModuleByPath(path);
			if (plugInModuleType == null)return "";
			PlugInStartupAttribute plugInStartupAttribute = plugInModuleType.GetCustomAttribute<PlugInStartupAttribute>();
			if (plugInStartupAttribute == null)return "";

			var plugInModule = Activator.CreateInstance(plugInModuleType) as PlugInModule;
			IPlugInModuleConfiguration plugConfiguration =
									new PlugInModuleConfiguration(IocManager, plugInStartupAttribute.PlugInStartupName);
			plugInModule?.Install(plugConfiguration);

			return plugInStartupAttribute.PlugInStartupName;
		}

		/// <summary>
		/// UnInstall runs on a new instance before ResourceUtils unloads the assembly that the
		/// module type was found in.
		/// </summary>
		public void RunTimeDisposeModule(string path)
		{
			Type plugInModuleType = getPlugInStartupModuleByPath(path);
			if (plugInModuleType == null)return;
			PlugInStartupAttribute plugInStartupAttribute = plugInModuleType.GetCustomAttribute<PlugInStartupAttribute>();
			if (plugInStartupAttribute == null)return;

			var plugInModule = Activator.CreateInstance(plugInModuleType) as PlugInModule;
			IPlugInModuleConfiguration plugConfiguration =
				new PlugInModuleConfiguration(IocManager, plugInStartupAttribute.PlugInStartupName);
			plugInModule?.UnInstall(plugConfiguration);
			ResourceUtils.UnLoadExtendAssemblyByPath(path);
		}

		/// <summary>
		/// Returns the first type that passes IsAppPlugInModule, or null when the assembly is
		/// missing or has no such type. If loading or GetTypes throws, the exception is logged and
		/// null is returned, so callers skip the assembly.
		/// </summary>
		private Type getPlugInStartupModule(string assemblyValue)
		{
			try
			{
				Assembly ass = ResourceUtils.GetAssembly(assemblyValue);
				if (ass == null)
					return null;
				Type[] types = ass.GetTypes();

				return types?.Where(type => IsAppPlugInModule(type)).FirstOrDefault();
			}
			catch (Exception ex)
			{
				Log.Error($"PlugInModuleManager.Initialize()加载应用程序集失败!应用程序集名称：{assemblyValue}", ex);
				return null;
			}
		}

		private Type getPlugInStartupModuleByPath(string path)
		{
			try
			{
				Assembly ass = ResourceUtils.LoadExtendAssemblyByPath(path);
				if (ass == null)
					return null;
				Type[] types = ass.GetTypes();

				return types?.Where(type => IsAppPlugInModule(type)).FirstOrDefault();
			}
			catch (Exception ex)
			{
				Log.Error($"PlugInModuleManager.Initialize()加载应用程序集失败!应用程序集路径：{path}", ex);
				return null;
			}
		}

		/// <summary>
		/// Initialize must run first, since only PlugIns is walked; each entry gets a new instance,
		/// so state that Install keeps on an instance is not seen by Dispose.
		/// </summary>
		public void Install()
		{
			if (PlugIns == null || PlugIns.Count <= 0)return;
			foreach (KeyValuePair<string, StartUpModel> keyValuePair in PlugIns)
			{
				IPlugInModuleConfiguration plugConfiguration =
					new PlugInModuleConfiguration(IocManager, keyValuePair.Key);
				var plugInModule = Activator.CreateInstance(keyValuePair.Value.PlugInType) as PlugInModule;
				plugInModule?.Install(plugConfiguration);
			}
		}

		public void Dispose()
		{
			if (PlugIns == null || PlugIns.Count <= 0)return;
			foreach (KeyValuePair<string, StartUpModel> keyValuePair in PlugIns)
			{
				IPlugInModuleConfiguration plugConfiguration =
					new PlugInModuleConfiguration(IocManager, keyValuePair.Key);
				var plugInModule = Activator.CreateInstance(keyValuePair.Value.PlugInType) as PlugInModule;
				plugInModule?.UnInstall(plugConfiguration);
			}

			// After Clear, Install does nothing until Initialize fills PlugIns again.
			PlugIns.Clear();
		}

		/// <summary>
		/// A type qualifies when it carries PlugInStartupAttribute, directly or inherited, and is a
		/// concrete, non-generic class derived from PlugInModule.
		/// </summary>
		private bool IsAppPlugInModule(Type type)
		{
			var typeInfo = type.GetTypeInfo();
			return type.IsDefined(typeof(PlugInStartupAttribute), true) &&
						typeInfo.IsClass &&
						!typeInfo.IsAbstract &&
						!typeInfo.IsGenericType &&
						typeof(PlugInModule).IsAssignableFrom(type);
		}

		/// <summary>
		/// Evaluated from the web configuration section on each access.
		/// </summary>
		public Hashtable GetPathMap => GalbeniaWebSection.ApplicationSettings.PathMap;
	}
}

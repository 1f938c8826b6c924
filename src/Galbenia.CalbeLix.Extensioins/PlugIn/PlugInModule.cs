/*
 * Base class for plug-in entry types. Install registers the type that Menu() returns in the static
 * IocManager.Instance container as a transient IPlugInMenus, keyed by the plug-in's name.
 * UnInstall does nothing unless a subclass overrides it.
 */
using System;
using Galbenia.Dependency;
using Galbenia.CalbeLix.Extensioins.Menus;

namespace Galbenia.CalbeLix.Extensioins.PlugIn
{
	public abstract class PlugInModule : IPlugInModule
	{
		/// <summary>
		/// 初始化PlugIn生命周期
		/// </summary>
		protected abstract void Initialize(IPlugInModuleConfiguration plugConfiguration);

		/// <summary>
		/// 右键菜单
		/// </summary>
		/// <returns></returns>
		protected abstract Type Menu();

		public virtual void Install(IPlugInModuleConfiguration plugConfiguration)
		{
			// 右键菜单
			RegsiterMenu(plugConfiguration);
		}

		public virtual void UnInstall(IPlugInModuleConfiguration plugConfiguration)
		{

		}

		/// <summary>
		/// 注册菜单
		/// </summary>
		private void RegsiterMenu(IPlugInModuleConfiguration plugConfiguration)
		{
			Type menu = Menu();
			// A null menu type means the plug-in has no menu, so nothing is registered.
			if (menu == null)return;
			try
			{
				IocManager.Instance.Register<IPlugInMenus>(plugConfiguration.PlugName, menu, DependencyLifeStyle.Transient);
			}
			catch (Exception)
			{
				
			}
		}
	}
}

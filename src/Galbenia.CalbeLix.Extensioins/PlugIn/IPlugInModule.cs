/*
 * Entry contract for a plug-in assembly: install and uninstall, each given the plug-in
 * configuration.
 */
namespace Galbenia.CalbeLix.Extensioins.PlugIn
{
	/// <summary>
	/// 插件程序集入口
	/// </summary>
	public interface IPlugInModule
	{
		void Install(IPlugInModuleConfiguration plugConfiguration);
		void UnInstall(IPlugInModuleConfiguration plugConfiguration);
	}
}

using Galbenia.Dependency;

namespace Galbenia.CalbeLix.Extensioins.PlugIn
{
	/// <summary>
	/// 插件配置
	/// </summary>
	public interface IPlugInModuleConfiguration
	{
		/// <summary>
		/// 插件名称
		/// </summary>
		string PlugName { get; }

	}
}

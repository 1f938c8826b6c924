using System.Collections.Concurrent;
using Galbenia.Dependency;

namespace Galbenia.CalbeLix.Extensioins.PlugIn
{
	/// <summary>
	/// 插件程序集容器
	/// </summary>
	public interface IPlugInModuleManager
	{
		/// <summary>
		/// 依赖注入容器
		/// </summary>
		IIocManager IocManager { get; }

		/// <summary>
		/// 程序集集合
		/// </summary>
		ConcurrentDictionary<string, StartUpModel> PlugIns { get; }
		/// <summary>
		/// 初始化集合
		/// </summary>
		void Initialize();
		/// <summary>
		/// 安装插件
		/// </summary>
		void Install();
		/// <summary>
		/// 卸载插件
		/// </summary>
		void Dispose();

		/// <summary>
		/// 运行时添加程序集
		/// </summary>
		/// <param name="assemblyValue"></param>
		string RunTimeAddModule(string assemblyValue);
		/// <summary>
		/// 运行时添加程序集
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		string RunTimeAddModuleByPath(string path);

		/// <summary>
		/// 运行时销毁程序集
		/// </summary>
		/// <param name="path"></param>
		void RunTimeDisposeModule(string path);
	}
}

/*
 * Holds a plug-in name and a container; the manager builds a new one for each Install or UnInstall
 * call.
 */
using Galbenia.Dependency;

namespace Galbenia.CalbeLix.Extensioins.PlugIn
{
	public class PlugInModuleConfiguration : IPlugInModuleConfiguration
	{
		public PlugInModuleConfiguration(IIocManager ioc, string plugName)
		{
			PlugName = plugName;
			Ioc = ioc;
		}

		public string PlugName { get; private set; }

		public IIocManager Ioc { get; }
	}
}

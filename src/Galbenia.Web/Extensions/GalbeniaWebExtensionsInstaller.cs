/*
 * Registers the client speed logger and client info logger as singletons and returns the same
 * container, so this extension call can be chained with other registrations.
 */
using Galbenia.Dependency;
using Galbenia.Web.Extensions.Logging;
using Galbenia.Web.Script;

namespace Galbenia.Web.Extensions
{
    /// <summary>
    /// GalbeniaWebExtensions installer clas
    /// </summary>
    public static class GalbeniaWebExtensionsInstaller
    {
        /// <summary>
        /// Install galbenia web extensions
        /// </summary>
        public static IIocManager InstallGalbeniaWebExtensions(this IIocManager ioc)
        {
            ioc.Register<IClientSpeedLogger, ClientSpeedLogger>(DependencyLifeStyle.Singleton);
            ioc.Register<IClientInfoLogger, ClientInfoLogger>(DependencyLifeStyle.Singleton);
            return ioc;
        }
    }
}

/*
 * Extension that makes the configuration providers reread their sources and returns the same
 * instance for chaining.
 */
using Microsoft.Extensions.Configuration;

namespace Galbenia.Web.Configuration
{
    /// <summary>
    /// 配置的扩展方法
    /// </summary>
    public static class ConfigurationExtensions
    {
        /// <summary>
        /// 重新读取配置源后返回该配置
        /// </summary>
        public static IConfiguration Reload(this IConfiguration configuration)
        {
            (configuration as IConfigurationRoot)?.Reload();
            // A configuration that is not an IConfigurationRoot, such as a section, comes back
            // unchanged and is not reloaded.
            return configuration;
        }
    }
}

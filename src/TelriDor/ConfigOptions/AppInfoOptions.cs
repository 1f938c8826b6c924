/*
 * Holds the system section of the configuration, with a nested options object for the
 * authorization service client.
 */
using Galbenia.Web.Options;

namespace TelriDor.ConfigOptions
{
    /// <summary>
    ///  配置文件中的系统项
    /// </summary>
    public class AppInfoOptions : IConfigurableOptions
    {
        /// <summary>
        /// Starts as an empty instance, so DogClient is not null even before any value is assigned
        /// to it.
        /// </summary>
        public DogClientOptions DogClient { get; set; } = new DogClientOptions();

        public class DogClientOptions
        {
            /// <summary>
            /// 授权服务网站地址
            /// </summary>
            public string? HostUrl { get; set; }
        }
    }
}

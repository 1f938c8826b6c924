/*
 * Reads the AcConfig settings from appsettings.json in the working directory and from environment
 * variables. The configuration is built lazily once, the JSON is reloaded on change, and every
 * property reads the current value. A missing key falls back to a default.
 */
using Microsoft.Extensions.Configuration;
using System.IO;

namespace System
{
    /// <summary>
    /// 总账程序配置：读取内容根目录 appsettings.json 的 AcConfig 节（字段见 Ac.Model.System.AcAppSetting），
    /// 文件修改后重新加载，所以每次读取都是当前值。
    /// </summary>
    public static class AppSettings
    {
        /// <summary>
        /// The trailing colon makes Section + "AcSqlLogEnable" the nested key
        /// AcConfig:AcSqlLogEnable.
        /// </summary>
        private const string Section = "AcConfig:";

        /// <summary>
        /// The file is optional, so without it every property returns its default. Environment
        /// variables are added last and override the JSON; for example, AcConfig__AcSqlLogEnable
        /// maps to AcConfig:AcSqlLogEnable.
        /// </summary>
        private static readonly Lazy<IConfigurationRoot> configuration = new Lazy<IConfigurationRoot>(() =>
            new ConfigurationBuilder()
                .SetBasePath(Directory.GetCurrentDirectory())
                .AddJsonFile("appsettings.json", optional: true, reloadOnChange: true)
                .AddEnvironmentVariables()
                .Build());

        /// <summary>
        /// 程序配置
        /// </summary>
        internal static IConfiguration Configuration { get { return configuration.Value; } }

        /// <summary>
        /// 当前系统类型（配置键 AcConfig:AcSourceType，名称或数字）
        /// </summary>
        public static SystemType AcSystemType { get { return configuration.Value.GetValue(Section + "AcSourceType", SystemType.None); } }

        public static bool AcSqlLogEnable { get { return GetBool(Section + "AcSqlLogEnable"); } }

        /// <summary>
        /// Defaults to 0 when the key is absent.
        /// </summary>
        public static int AcSqlLogMilliSecond { get { return configuration.Value.GetValue(Section + "AcSqlLogMilliSecond", 0); } }

        public static bool AcSqlTxtLogEnable { get { return GetBool(Section + "AcSqlTxtLogEnable"); } }

        public static bool AcApiWriteRequestParameterLog { get { return GetBool(Section + "AcApiWriteRequestParameterLog"); } }

        public static bool AcApiWriteRequestExceptionLog { get { return GetBool(Section + "AcApiWriteRequestExceptionLog"); } }

        public static bool AcApiWriteResponseLog { get { return GetBool(Section + "AcApiWriteResponseLog"); } }

        public static bool AcApiWriteResponseErrorLog { get { return GetBool(Section + "AcApiWriteResponseErrorLog"); } }

        private static bool GetBool(string key)
        {
            // An absent key gives false; a value that cannot be converted to bool throws.
            return configuration.Value.GetValue(key, false);
        }
    }
}

/*
 * Loads AppConfig.xml from the application's base directory once, in the static constructor, first
 * writing a built-in default file when none exists. Values are then served by path under the
 * AppConfig root. Callers supply their own fallback, which GetConfigValue returns when the node is
 * absent or the lookup throws.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;

namespace LinuxPackages.Helpers
{
    /// <summary>
    /// 配置读取工具（xml优先读取）
    /// </summary>
    public static class ConfigHelper
    {
        /// <summary>
        /// XML配置文档实例（全局单例）
        /// </summary>
        private static XmlDocument _configDoc;

        /// <summary>
        /// XML配置文件路径
        /// </summary>
        private static readonly string _configPath;

        /// <summary>
        /// 静态构造函数：初始化配置
        /// </summary>
        static ConfigHelper()
        {
            // 配置文件路径：程序运行目录/AppConfig.xml
            _configPath = Path.Combine(AppContext.BaseDirectory, "AppConfig.xml");

            // Runs on first use of the class; an exception here, for example malformed XML, fails
            // type initialization, so every later call throws TypeInitializationException rather
            // than returning defaults.
            _configDoc = new XmlDocument();
            if (File.Exists(_configPath))
            {
                _configDoc.Load(_configPath);
            }
            else
            {
                CreateDefaultConfig();
                _configDoc.Load(_configPath);
            }
        }

        /// <summary>
        /// 获取配置值（优先XML节点）
        /// </summary>
        /// <param name="nodePath">节点路径（如VersionConfig/TargetS3Version）</param>
        /// <param name="defaultValue">默认值（节点不存在时返回）</param>
        /// <returns>配置值</returns>
        public static string GetConfigValue(string nodePath, string defaultValue = "")
        {
            try
            {
                // Example: VersionConfig/TargetS3Version selects
                // /AppConfig/VersionConfig/TargetS3Version. An empty element such as
                // SqlServerDataDir returns an empty string, not defaultValue, because the fallback
                // applies only when the node is missing.
                var node = _configDoc.SelectSingleNode($"/AppConfig/{nodePath}");
                return node?.InnerText.Trim() ?? defaultValue;
            }
            catch (Exception ex)
            {
                LogHelper.WriteStepLog("配置读取", "异常", $"读取节点[{nodePath}]失败：{ex.Message}");
                return defaultValue;
            }
        }

        /// <summary>
        /// 创建默认配置文件
        /// </summary>
        private static void CreateDefaultConfig()
        {
            string xmlContent = @"<?xml version=""1.0"" encoding=""UTF-8""?>
            <AppConfig>
              <VersionConfig>
                <TargetS3Version>7.3.0.0</TargetS3Version>
                <VersionCheckTable>FMD_S3Info</VersionCheckTable>
                <VersionCheckField>ver</VersionCheckField>
              </VersionConfig>
              <RestoreConfig>
                <MasterBakPath>SysTools/fxmasterdb.bak</MasterBakPath>
                <BusinessBakPath>SysTools/S3_Data.bak</BusinessBakPath>
                <SqlServerDataDir></SqlServerDataDir>
                <SqlServerLogDir></SqlServerLogDir>
              </RestoreConfig>
              <LogConfig>
                <StepLogPath>EncryptStep.log</StepLogPath>
                <ErrorLogPath>EncryptError.log</ErrorLogPath>
                <LogDir>./Logs</LogDir>
              </LogConfig>
            </AppConfig>";

            // 确保日志目录存在
            Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "Logs"));
            // Written before the constructor loads it, so a fresh install reads exactly this
            // content on first use.
            File.WriteAllText(_configPath, xmlContent, Encoding.UTF8);
        }
    }
}

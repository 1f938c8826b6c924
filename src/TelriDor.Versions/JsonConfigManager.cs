/*
 * Points the JSON provider at a "settings" folder under the application base directory and serves
 * typed reads from appsettings.json. The static constructor runs Init before any member is first
 * used. As a result, the folder exists and every *.json file beneath it is cached before anything
 * is read.
 */
using System;
using TelriDor.Versions.Configuration.JSON;

namespace TelriDor.Versions
{
    internal static class JsonConfigManager
    {
        /// <summary>
        /// 静态构造
        /// </summary>
        static JsonConfigManager()
        {
            Init();
        }
        private const string settingConfigPath = "settings";
        private const string appsettings_json = "appsettings.json";

        private static void existFolder()
        {
            var folder = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, settingConfigPath);

            if (!System.IO.Directory.Exists(folder))
            {
                // Creates the folder if needed, because DirectoryInfo.GetFiles would throw
                // DirectoryNotFoundException on a missing directory.
                System.IO.Directory.CreateDirectory(folder);
            }

        }

        /// <summary>
        /// 初始化 AppSettings
        /// </summary>
        public static void Init()
        {
            existFolder();
            JsonConfigurationProvider.AddJsonFiles(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, settingConfigPath));
        }

        /// <summary>
        /// 加载配置文件
        /// </summary>
        /// <param name="jsonFileName"></param>
        /// <returns></returns>
        public static bool AddJsonWebFile(string jsonFileName)
        {
            var path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, settingConfigPath);
            // Reads the named file from the settings folder and replaces any cached copy with the
            // same name. The file must exist.
            return JsonConfigurationProvider.AddJsonFile(jsonFileName, path);
        }

        /// <summary>
        /// 获取应用程序配置之 单一配置
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="section"></param>
        /// <returns></returns>
        public static T AppSettings<T>(string section = "") where T : class
        {
            // The key is the bare name "appsettings.json", so the file may sit in any subfolder of
            // settings.
            return JsonConfigurationProvider.GetSection<T>(appsettings_json, section);
        }
    }
}

/*
 * Resolves a "settings" folder under the application base directory and sends JSON configuration
 * loading and section reads to JsonConfigurationProvider, and it also writes JSON text to files.
 * The static constructor fixes the folder path once. Init makes sure the folder exists before
 * loading from it. Both AppSettings overloads normalize the file name the same way before asking
 * the provider for a section.
 */
using System;

namespace Galbenia.Web.Configuration.JSON
{
    public static class JsonConfigManager
    {
        public static string JsonFileBasePath;

        static JsonConfigManager()
        {
            // The path is computed once at type initialization, but the field is public and
            // writable. Reassigning it changes where Init and AddJsonWebFile look, but not where
            // Save writes.
            JsonFileBasePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, settingConfigPath);
        }

        const string settingConfigPath = "settings";

        private static void existFolder()
        {
            var filebase = JsonFileBasePath;
            if (!System.IO.Directory.Exists(filebase))
            {
                System.IO.Directory.CreateDirectory(filebase);
            }
        }

        /// <summary>
        /// 初始化（加载根目录及子目录下所有.json文件）
        /// </summary>
        public static void Init()
        {
            // The folder is created before it is handed to the provider, so a first run without a
            // settings folder still scans an existing directory.
            existFolder();
            JsonConfigurationProvider.AddJsonFiles(JsonFileBasePath);
        }

        /// <summary>
        /// 加载json配置文件
        /// </summary>
        /// <param name="jsonFileName">json文件名</param>
        /// <returns></returns>
        public static bool AddJsonWebFile(string jsonFileName)
        {
            string appPath = JsonFileBasePath;
            return JsonConfigurationProvider.AddJsonFile(jsonFileName, appPath);
        }

        /// <summary>
        /// 按照section及文件读取配置节点
        /// </summary>
        /// <typeparam name="T">要返回的实体类型</typeparam>
        /// <param name="section">配置节点名称</param>
        /// <param name="jsonFile">json文件</param>
        /// <returns></returns>
        public static T AppSettings<T>(string section = "", string jsonFile = "") where T : class
        {
            if (String.IsNullOrEmpty(jsonFile))
                jsonFile = appsettings_json;
            // The check is case-insensitive: "db" becomes "db.json", "Db.JSON" is kept unchanged,
            // and an empty name becomes appsettings.json.
            if (!jsonFile.ToLower().EndsWith(".json"))
                jsonFile += ".json";

            return JsonConfigurationProvider.GetSection<T>(jsonFile, section);
        }

        /// <summary>
        /// 按照section及文件读取配置节点
        /// </summary>
        /// <typeparam name="T">要返回的实体类型</typeparam>
        /// <param name="section">配置节下级节点</param>
        /// <param name="jsonFile">json文件</param>
        /// <returns></returns>
        public static T AppSettings<T>(string section, string jsonFile, params string[] keys)
        {
            if (String.IsNullOrEmpty(jsonFile))
                jsonFile = appsettings_json;
            if (!jsonFile.ToLower().EndsWith(".json"))
                jsonFile += ".json";
            // Unlike the other overload, T has no class constraint here, and keys go to the
            // provider unchanged.
            return JsonConfigurationProvider.GetSection<T>(jsonFile, section, keys);
        }

        /// <summary>
        /// 写配置
        /// </summary>
        /// <param name="json">json文本内容</param>
        /// <param name="fileName">要保存的json文件名</param>
        /// <param name="appPath">文件夹物理路径．可选．默认settings</param>
        /// <returns></returns>
        public static bool Save(string json, string fileName, string appPath = settingConfigPath)
        {
            try
            {
                // The path is built from BaseDirectory rather than JsonFileBasePath, and a null
                // appPath falls back to "settings". The folder is not created here, so a missing
                // directory makes FileStream throw.
                string fileJson = System.IO.Path.Combine(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, appPath ?? settingConfigPath), fileName);

                if (System.IO.File.Exists(fileJson))
                {
                    // The old file is deleted first because FileMode.CreateNew throws if the file
                    // already exists.
                    System.IO.File.Delete(fileJson);
                }
                using (System.IO.FileStream fs = new System.IO.FileStream(fileJson, System.IO.FileMode.CreateNew, System.IO.FileAccess.Write))
                {
                    System.IO.StreamWriter sw = new System.IO.StreamWriter(fs);
                    sw.Write(json);
                    // Closing the writer flushes its buffered text into the stream before the file
                    // is released.
                    sw.Close();
                    fs.Close();
                }
                // Success is the only path that returns. Failures reach the caller as exceptions,
                // never as false.
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        const string appsettings_json = "appsettings.json";
    }
}

/*
 * Keeps parsed JSON config files in memory, keyed by bare file name ignoring case, and reads
 * sections or nested values from them. AddJsonFiles walks a folder tree and passes each file to
 * AddJsonFile, which parses and stores it; the GetSection overloads then find a loaded file and
 * convert the chosen token. Files must be loaded before reading.
 */
using System.Collections.Concurrent;
using System.IO;
using Newtonsoft.Json.Linq;

namespace Galbenia.Web.Configuration.JSON
{
    /// <summary>
    /// 已载入的 JSON 配置文件（按文件名），供 JsonConfigManager 读取配置节
    /// </summary>
    internal static class JsonConfigurationProvider
    {
        private static readonly ConcurrentDictionary<string, JObject> files = new ConcurrentDictionary<string, JObject>(System.StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// 载入目录及其子目录下的全部 .json 文件；同名文件后载入的为准
        /// </summary>
        public static void AddJsonFiles(string folder)
        {
            foreach (string file in Directory.GetFiles(folder, "*.json", SearchOption.AllDirectories))
            {
                // The key keeps only the file name, so files in different subfolders share one
                // entry.
                AddJsonFile(Path.GetFileName(file), Path.GetDirectoryName(file));
            }
        }

        /// <summary>
        /// 载入（或重新载入）一个文件
        /// </summary>
        public static bool AddJsonFile(string jsonFileName, string path)
        {
            // A missing file or invalid JSON throws here, and the earlier entry stays in place.
            files[jsonFileName] = JObject.Parse(File.ReadAllText(Path.Combine(path, jsonFileName)));
            return true;
        }

        /// <summary>
        /// 文件中的配置节；section 为空时为整个文件；配置节是对象数组时取第一个。文件未载入或没有该节时为 null
        /// </summary>
        public static T GetSection<T>(string jsonFile, string section) where T : class
        {
            if (!files.TryGetValue(jsonFile, out JObject json)) return null;
            JToken token = string.IsNullOrWhiteSpace(section) ? json : json[section];
            if (token is JArray array)
            {
                // An empty array gives a null First, so the result is null.
                token = array.First;
            }
            return token?.ToObject<T>();
        }

        /// <summary>
        /// 配置节下按 keys 逐层取下级节点
        /// </summary>
        public static T GetSection<T>(string jsonFile, string section, params string[] keys)
        {
            if (!files.TryGetValue(jsonFile, out JObject json)) return default(T);
            JToken token = json[section];
            foreach (string key in keys)
            {
                // Once a key is missing, the token stays null, so later keys are skipped and
                // default is returned.
                token = token?[key];
            }
            return token == null ? default(T) : token.ToObject<T>();
        }
    }
}

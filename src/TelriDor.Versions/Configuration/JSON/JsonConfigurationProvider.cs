/*
 * Caches the raw text of JSON configuration files in one process-wide concurrent dictionary keyed
 * by file name alone, and serves string or typed values from that text. Loading runs from a folder
 * scan or a path list through AddJsonFile into Set. Reading runs from GetSection or GetSections
 * through GetJsonDictionary to GetJson, which deserializes the cached text again on every call, so
 * no parsed objects are kept. When a file has not been loaded, reads give null, an empty string or
 * default instead of failing. Top-level values come back as plain CLR scalars or as JTokens for
 * objects and arrays, and the type tests branch on that difference.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TelriDor.Versions.Configuration.JSON
{
    internal static class JsonConfigurationProvider
    {
        /// <summary>
        /// 建立缓冲机制
        /// </summary>
        private static readonly ConcurrentDictionary<string, string> jsonDictionary = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// 从文件夹中读取配置文件
        /// </summary>
        /// <param name="folder"></param>
        public static void AddJsonFiles(string folder)
        {
            var di = new DirectoryInfo(folder);
            // Subfolders are searched too. AddJsonFile keys by file name only, so two files with
            // the same name in different subfolders share one entry, and the one read last
            // replaces the other.
            var list = di.GetFiles("*.json", SearchOption.AllDirectories);
            if (list == null) { return; }
            foreach (var item in list)
            {
                AddJsonFile(item.Name, item.DirectoryName);
            }
        }

        public static void AddJsonFiles(IList<JsonConfigurationPath> jsonFiles)
        {
            // A null or empty list loads nothing.
            if (jsonFiles == null || jsonFiles.Count <= 0) { return; }

            foreach (var json in jsonFiles)
            {
                AddJsonFile(json.FileName, json.Path);
            }
        }

        /// <summary>
        /// 加载Json配置文件
        /// </summary>
        /// <returns></returns>
        public static bool AddJsonFile(string jsonFileName, string jsonPath)
        {
            try
            {
                // If the file is missing or can't be read, the exception reaches the caller and
                // nothing is cached.
                var content = File.ReadAllText(Path.Combine(jsonPath, jsonFileName));
                return Set(jsonFileName, content);

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 写入缓存中
        /// </summary>
        /// <param name="settingsKey"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        internal static bool Set(string settingsKey, string value)
        {
            // The first load of a name adds it, and later loads of the same name replace its text.
            if (!jsonDictionary.ContainsKey(settingsKey))
            {
                return jsonDictionary.TryAdd(settingsKey, value);
            }

            string comparison = null;
            // TryUpdate succeeds only if the entry still holds the value just read, so this
            // returns false if another thread changed it in between.
            return jsonDictionary.TryGetValue(settingsKey, out comparison) && jsonDictionary.TryUpdate(settingsKey, value, comparison);
        }

        /// <summary>
        /// 获取 单层（map）配置
        /// </summary>
        /// <param name="settingsKey"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetSection(string settingsKey, string key)
        {
            //从字典对象中获取 json 文本
            var item = GetSections(settingsKey, key);

            // Unloaded files, objects and arrays of objects give an empty string. A scalar gives
            // its text, and an array of scalars gives its first element, e.g. ["a","b"] gives "a".
            return item == null ? string.Empty : item.FirstOrDefault();
        }

        /// <summary>
        /// 获取 泛型 T 配置
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="settingsKey"></param>
        /// <param name="section"></param>
        /// <returns></returns>
        public static T GetSection<T>(string settingsKey, string section) where T : class
        {
            //非数组类型
            if (string.IsNullOrWhiteSpace(section))
            {
                // A blank section deserializes the whole file into T.
                return GetJson<T>(settingsKey);
            }

            //数组类型
            return (GetSections<T>(settingsKey, section) ?? Enumerable.Empty<T>()).FirstOrDefault();
        }

        /// <summary>
        /// 获取单键值对列表
        /// </summary>
        /// <param name="settingsKey"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static IEnumerable<string> GetSections(string settingsKey, string key)
        {
            // Parses the cached file text again into a top-level map on every call.
            var jsonDictionary = GetJsonDictionary(settingsKey);

            if (jsonDictionary != null)
            {
                // A key absent from the file makes the dictionary indexer throw
                // KeyNotFoundException rather than return null.
                var section = jsonDictionary[key];

                // Scalars deserialize as CLR values such as string, long or bool, not as JTokens,
                // while objects and arrays arrive as JObject and JArray.
                JToken jToken = section as JToken;

                //判断是否时单一值
                if (jToken == null)
                {
                    // Wraps the scalar's text in a one-item list, e.g. 5 becomes "5".
                    var list = new List<string>(1);
                    list.Add(section.ToString());
                    return list;
                }

                // Only a non-empty array whose first element isn't an object yields values. [],
                // [{...}] and {...} all fall through to null.
                if (jToken.Type == JTokenType.Array && jToken.HasValues)
                {
                    var first = jToken.First;
                    if (first != null && first.Type != JTokenType.Object)
                    {
                        return jToken.Values<string>();
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns an array of objects deserialized whole, or a single non-empty object wrapped in
        /// a one-item list. Scalars, arrays of scalars, empty arrays and empty objects give null.
        /// </summary>
        public static IEnumerable<T> GetSections<T>(string settingsKey, string section) where T : class
        {
            var jsonDictionary = GetJsonDictionary(settingsKey);

            if (jsonDictionary != null)
            {
                var jsonSection = jsonDictionary[section];
                var jtSection = jsonSection as JToken;

                if (jtSection != null)
                {
                    //数组json对象
                    if (jtSection.Type == JTokenType.Array && jtSection.HasValues)//array
                    {
                        // jtSection now points at the first element. If that element is not an
                        // object, the single-object test below fails as well, so an array of
                        // scalars returns null.
                        jtSection = jtSection.First;
                        if (jtSection != null && jtSection.Type == JTokenType.Object)//object
                        {
                            // The whole array text is deserialized, not just its first element.
                            return JsonConvert.DeserializeObject<IEnumerable<T>>(jsonSection.ToString());
                        }
                    }

                    //单一 json对象
                    if (jtSection.Type == JTokenType.Object && jtSection.HasValues)
                    {
                        var list = new List<T>(1);
                        T single = JsonConvert.DeserializeObject<T>(jsonSection.ToString());
                        list.Add(single);
                        return list;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// An unloaded key leaves jsonObj null, so the result is null.
        /// </summary>
        private static T GetJson<T>(string settingsKey) where T : class
        {
            string jsonObj = null;
            jsonDictionary.TryGetValue(settingsKey, out jsonObj);

            if (jsonObj != null)
            {
                return JsonConvert.DeserializeObject<T>(jsonObj);
            }
            return default(T);
        }

        private static IDictionary<string, object> GetJsonDictionary(string settingsKey)
        {
            return GetJson<IDictionary<string, object>>(settingsKey);
        }
    }
}

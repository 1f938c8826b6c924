/*
 * Keeps one configuration root built from JSON files under the program's base directory.
 * InitConfig adds every top-level *.json file in the settings folder. AddJsonFileConfig records
 * each path once and rebuilds the root after every call, so all registered files are read again.
 * GetConfig reads dotted keys from the latest root and returns the caller's default for missing
 * keys and conversion errors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Extensions.Configuration;

namespace Galbenia.Web.ApplicationConfig
{
    /// <summary>
    /// 程序目录下 settings 目录中 JSON 配置文件的设置；键用点分层，如 "SysConfig.LogConfig.LogWeblog"
    /// </summary>
    public static class GalbeniaConfig
    {
        private static readonly object configLock = new object();
        /// <summary>
        /// The builder accumulates sources for the whole process and is only changed under
        /// configLock.
        /// </summary>
        private static IConfigurationBuilder builder = new ConfigurationBuilder();
        /// <summary>
        /// The root starts empty, so GetConfig returns defaults until a file is added.
        /// </summary>
        private static IConfigurationRoot configuration = builder.Build();
        private static readonly HashSet<string> addedFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// 载入 settings 目录下的全部 JSON 配置文件
        /// </summary>
        public static void InitConfig()
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings");
            if (!Directory.Exists(folder)) return;
            // Files are added in the order Directory.GetFiles returns them, and that order decides
            // which file wins a key they share.
            foreach (string file in Directory.GetFiles(folder, "*.json"))
            {
                AddJsonFileConfig(Path.GetFileName(file), "settings");
            }
        }

        /// <summary>
        /// 加入（或重新载入）一个配置文件，后加入的覆盖先加入的同名键；已加入的文件重新读取
        /// </summary>
        public static void AddJsonFileConfig(string fileName, string folder)
        {
            // A null folder means the base directory itself.
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder ?? "", fileName);
            lock (configLock)
            {
                // Paths are compared ignoring case, so adding the same file twice registers one
                // source; the rebuild below still runs and rereads it.
                if (addedFiles.Add(path))
                {
                    // optional: true lets a missing file contribute nothing instead of throwing.
                    builder.AddJsonFile(path, optional: true, reloadOnChange: false);
                }
                configuration = builder.Build();
            }
        }

        /// <summary>
        /// 读取配置，没有该键或不能转换时返回默认值
        /// </summary>
        public static T GetConfig<T>(string key, T defaultValue)
        {
            try
            {
                // Dots become the configuration path separator, e.g.
                // "SysConfig.LogConfig.LogWeblog" is looked up as "SysConfig:LogConfig:LogWeblog".
                var section = configuration.GetSection(key.Replace('.', ':'));
                if (!section.Exists()) return defaultValue;
                var value = section.Get<T>();
                // A section that exists but binds to null also yields the default.
                return value == null ? defaultValue : value;
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
    }
}

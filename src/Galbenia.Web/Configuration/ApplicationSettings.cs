using System.Collections;
using Microsoft.Extensions.Configuration;

namespace Galbenia.Web.Configuration
{
    /// <summary>
    /// 框架设置，来自配置节 "Galbenia"
    /// </summary>
    public class ApplicationSettings
    {
        /// <summary>
        /// 页面与脚本输出的编码
        /// </summary>
        public string DefaultEncodingName { get; set; } = "utf-8";

        public bool EnableCompression { get; set; }

        public bool EnableDebugJs { get; set; }

        /// <summary>
        /// 路径名 到 程序集名：地址 /路径名/目录/页面.gspx 的页面类在该程序集中
        /// </summary>
        public Hashtable PathMap { get; } = Hashtable.Synchronized(new Hashtable(System.StringComparer.OrdinalIgnoreCase));

        /// <summary>
        /// 程序集名 到 本地资源目录
        /// </summary>
        public Hashtable AssemblyResourcePaths { get; } = Hashtable.Synchronized(new Hashtable(System.StringComparer.OrdinalIgnoreCase));

        /// <summary>
        /// Reads the section; map entries are added to those already registered.
        /// </summary>
        internal void Load(IConfigurationSection section)
        {
            DefaultEncodingName = section["DefaultEncodingName"] ?? DefaultEncodingName;
            EnableCompression = bool.TryParse(section["EnableCompression"], out bool compression) && compression;
            EnableDebugJs = bool.TryParse(section["EnableDebugJs"], out bool debugJs) && debugJs;
            foreach (var item in section.GetSection("PathMap").GetChildren())
            {
                PathMap[item.Key] = item.Value;
            }
            foreach (var item in section.GetSection("AssemblyResourcePaths").GetChildren())
            {
                AssemblyResourcePaths[item.Key] = item.Value;
            }
        }
    }
}

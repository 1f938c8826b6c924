/*
 * Keeps a JSON plugin list at DiyModuleEx/PlugInLoad.json under the content root and loads the
 * listed plugins at startup. PluginInit merges two built-in entries into that list, registers each
 * entry's routing against its DLL name, loads each DLL through the plugin module manager, and
 * writes the merged list back. SavePluginLoadFile and GetPlugins expect the file to exist already,
 * which a prior PluginInit call ensures.
 */
using Galbenia.CalbeLix.Extensioins.PlugIn;
using Galbenia.Dependency;
using Galbenia.Logging;
using Galbenia.Web;
using Galbenia.Web.Gspx.Middleware;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TelriDor.Web.Core.Plugin
{
    public class PlugInManager
    {
        public static string PlugInConfigFile = "PlugInConfig.json";
        public static string PlugInPath = "DiyModuleEx";
        public static string PlugInLoadFile = "PlugInLoad.json";
        public static void PluginInit()
        {
            string load_file_path = Path.Combine(HttpContextHelper.ContentRootPath, PlugInPath, PlugInLoadFile);
            var c = IniSysPlugin();
            // When the file is missing, holds null or has no entries, control falls through to the
            // end, which only writes the built-in list; nothing is registered or loaded on that
            // path.
            if (File.Exists(load_file_path))
            {
                var plugs = File.ReadAllText(load_file_path).ToObject<List<PlugInConfig>>();
                if (plugs != null && plugs.Count > 0)
                {
                    //去掉GSPX服务器(V6ERP)插件列表里有的我们要追加的项目(因为有可能项目更新了GSPX服务器里没有，就会载不进来)，然后追加我们的配置条，然后刷新保存前个文件。
                    var existingPluginSoles = new HashSet<string>(plugs.Select(p => p.PluginSole), StringComparer.OrdinalIgnoreCase);
                    // 2. 筛出 c 里 PluginSole 不存在的项（使用 C# 6.0 兼容语法）
                    var missingInPlugs = c.Where(a => !existingPluginSoles.Contains(a.PluginSole)).ToList();
                    // 3. 追加缺失项到 plugs
                    plugs.AddRange(missingInPlugs);
                    // Built-ins whose PluginSole is already present, compared ignoring case, are
                    // not added again. Each entry loads from
                    // DiyModuleEx/<MainDllName>/<MainDllName>.dll. A failure is logged and the
                    // loop moves on, and the failed entry still stays in the file written below.
                    foreach (var item in plugs)
                    {
                        try
                        {
                            Platform.RegisterPathMap(item.Routing, item.MainDllName);
                            IocManager.Instance.Resolve<IPlugInModuleManager>().RunTimeAddModuleByPath(Path.Combine(HttpContextHelper.ContentRootPath, PlugInPath, item.MainDllName, item.MainDllName + ".dll"));
                        }
                        catch (Exception e)
                        {
                            Log.Error("加载插件列表文件失败！：" + e.Message);
                        }
                    }
                    File.WriteAllText(load_file_path, plugs.ToJsonString());
                    return;
                }
            }


            //先确保plugin文件夹有移动插件路径
            string c_path = Path.Combine(HttpContextHelper.ContentRootPath, PlugInPath);
            if (!Directory.Exists(c_path))
            {
                Directory.CreateDirectory(c_path);
            }
            File.WriteAllText(load_file_path, c.ToJsonString());
        }

        /// <summary>
        /// 风控的插件清单配置，如果配置文件中更新过一个插件，我们的插件清单仍要看到先前有给它安装过。
        /// </summary>
        public static void SavePluginLoadFile(PlugInConfig plugInConfig, PlugInOperate operate)
        {
            string load_file_path = Path.Combine(HttpContextHelper.ContentRootPath, PlugInPath, PlugInLoadFile);
            var plugs = File.ReadAllText(load_file_path).ToObject<List<PlugInConfig>>();
            // Add appends without checking for duplicates. Del removes every match. Edit removes
            // the matches and then appends, which moves the entry to the end. Matching here is
            // case-sensitive. An Edit that changes the name, routing or DLL name keeps the old
            // entry. Any other value rewrites the file unchanged.
            if (operate == PlugInOperate.Add)
            {
                plugs.Add(plugInConfig);
            }
            else if (operate == PlugInOperate.Del)
            {
                plugs = plugs.Where(a => a.PluginSole != plugInConfig.PluginSole).ToList();
            }
            else if (operate == PlugInOperate.Edit)
            {
                plugs = plugs.Where(a => a.PluginSole != plugInConfig.PluginSole).ToList();
                plugs.Add(plugInConfig);
            }
            File.WriteAllText(load_file_path, plugs.ToJsonString());
        }

        public static List<PlugInConfig> GetPlugins()
        {
            string load_file_path = Path.Combine(HttpContextHelper.ContentRootPath, PlugInPath, PlugInLoadFile);
            // Reads the file on every call with no caching; a missing file makes File.ReadAllText
            // throw.
            return File.ReadAllText(load_file_path).ToObject<List<PlugInConfig>>();
        }

        /// <summary>
        /// 系统菜单组的插件，让风控释放的时候，默认加上保存到Load文件中
        /// </summary>
        /// <returns></returns>
        static List<PlugInConfig> IniSysPlugin()
        {
            // Built-in entries are marked IsSys, and their ZipPath and AcountIds stay null.
            return new List<PlugInConfig>()
            {
                new PlugInConfig{ ModuleName="会计总账", Routing="FxAc",MainDllName="Ac.Web.Ui", MenuKey= "Ac.Web.Ui.JalviTec.AcModule",IsSys=true},
                new PlugInConfig{ ModuleName="指尖工厂", Routing="FxMiniAppService",MainDllName="TelriDor.MiniAppService", MenuKey= "TelriDor.MiniAppServiceModule",IsSys=true},
            };
        }
    }

    /// <summary>
    /// One entry as stored in PlugInLoad.json. PluginSole is computed and excluded from JSON:
    /// ModuleName M, Routing R and MainDllName D give the key M;R;D.
    /// </summary>
    public class PlugInConfig
    {
        /// <summary>
        /// 插件名称，唯一标识
        /// </summary>
        public string ModuleName { get; set; }

        /// <summary>
        /// 插件分支访问路径
        /// </summary>
        public string Routing { get; set; }

        /// <summary>
        /// WEB接口DLL加载名称
        /// </summary>
        public string MainDllName { get; set; }


        /// <summary>
        /// 是否系统自带插件
        /// </summary>
        public bool IsSys { get; set; }

        /// <summary>
        /// 注入到系统菜单时候的key，不同的插件的key是不重复的，比如我们调取v7WEBUI时候用的key是JalviTec.ProdPlanModule这个插件要往菜单添加系统模块
        /// </summary>
        public string MenuKey { get; set; }

        /// <summary>
        /// 插件压缩包地址，云安装时候使用
        /// </summary>
        public string ZipPath { get; set; }


        /// <summary>
        /// 插件生效的账套
        /// </summary>
        public int[] AcountIds { get; set; }

        /// <summary>
        /// 插件的唯一标识，可以从PluginSole这个属性中取出解析
        /// </summary>
        [JsonIgnore]
        public string PluginSole { get { return ModuleName + ";" + Routing + ";" + MainDllName; } }
    }
}

/*
 * Backs the page that manages plugin modules recorded in the plugin load file kept by
 * PlugInManager. EnableModule toggles the current account in a plugin's AcountIds and runs the
 * plugin's install scripts when enabling. ImportModule loads a plugin already present in a folder
 * under the content root. DeteleModule unmaps the route, disposes the loaded module, removes the
 * upload folder and drops the load-file entry. ClearModule runs rollback scripts and deletes a
 * plugin folder from disk. Replies carry msg and re: re is 0 on success, 400 for bad paths or
 * config, 500 for failures and 501 when a file cannot be deleted for lack of access.
 */
using Galbenia.CalbeLix.Extensioins.PlugIn;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Extensions;
using Galbenia.Web.Gspx.Middleware;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using Microsoft.AspNetCore.Http;
using System;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Reflection;
using TelriDor.Web.Core.Plugin;
using TelriDor.DbConnection;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.PlugIn
{
    public class DiyModuleManage : ParamsPagerController<DiyModuleManageDataParams>
    {
        public class FileInfo
        {
            [Galbenia.Web.Validation.Validators.NotEmpty]
            public IFormFile fileImg;
        }
        /// <summary>
        /// Both list sources are built from the same page parameters.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            Context["DataSource"] = new DiyModuleManageDataSource(pageParams);
            Context["DataSource2"] = new DiyModuleManageDataSource2(pageParams);
        }

        [WebMethod]
        public HashObject EnableModule(string maindllname, bool type)
        {
            var returnObj = new HashObject();
            returnObj["msg"] = "操作成功！";
            returnObj["re"] = 0;
            try
            {
                // System plugins are excluded, so they cannot be enabled or disabled here. The
                // match on MainDllName is exact and case-sensitive.
                var plugIn = PlugInManager.GetPlugins().Where(a => !a.IsSys).FirstOrDefault(a => a.MainDllName == maindllname);
                if (plugIn == null)
                {
                    returnObj["msg"] = "未找到该插件数据！";
                    returnObj["re"] = 500;
                    return returnObj;
                }
                if (type)
                {
                    // Install scripts are read from the plugin folder: sql\\主库 for the master
                    // database and sql\\业务库 for the business database. Either folder may be absent
                    // and is then skipped.
                    var root = Path.Combine(HttpContextHelper.ContentRootPath, PlugInManager.PlugInPath, plugIn.MainDllName);
                    var masterSqlDirectory = Path.Combine(root, "sql", "主库");
                    if (Directory.Exists(masterSqlDirectory))
                    {
                        // Each database gets its own transaction. A failing script rolls back only
                        // that database's scripts, and master scripts already committed stay
                        // applied if a business script later fails.
                        using (var orm = IocInstance.Resolve<IDbContextFactory>().CreateFxMaster())
                        {
                            orm.BeginTransaction();
                            try
                            {
                                // Every .sql file at any depth runs, in the order
                                // Directory.GetFiles returns them, and the scripts run again on
                                // every enable.
                                var files = Directory.GetFiles(masterSqlDirectory, "*.sql", SearchOption.AllDirectories);
                                foreach (var file in files)
                                {
                                    var sqltext = File.ReadAllText(file);
                                    orm.ExecuteCommandWithGo(sqltext, null, orm.Transaction);
                                }
                                orm.Commit();
                            }catch(Exception ex)
                            {
                                orm.Rollback();
                                Log.Log(LogLevel.Error, ex.Message, ex);
                                returnObj["msg"] = "执行主库脚本报错！";
                                returnObj["re"] = 500;
                                return returnObj;
                            }
                           
                        }

                    }
                    var businessSqlDirectory = Path.Combine(root, "sql", "业务库");
                    if (Directory.Exists(businessSqlDirectory))
                    {
                        using (var orm = IocInstance.Resolve<IDbContextFactory>().Create())
                        {
                            orm.BeginTransaction();
                            try
                            {

                                var files = Directory.GetFiles(businessSqlDirectory, "*.sql", SearchOption.AllDirectories);
                                foreach (var file in files)
                                {
                                    var sqltext = File.ReadAllText(file);
                                    orm.ExecuteCommandWithGo(sqltext, null, orm.Transaction);
                                }
                                orm.Commit();
                            }catch(Exception ex)
                            {
                                orm.Rollback();
                                Log.Log(LogLevel.Error, ex.Message, ex);
                                returnObj["msg"] = "执行业务库脚本报错！";
                                returnObj["re"] = 500;
                                return returnObj;
                            }
                           
                        }

                    }
                    // The current account id is appended: [3] with account 7 becomes [3, 7], and
                    // null becomes [7]. Enabling twice adds the id twice.
                    plugIn.AcountIds = plugIn.AcountIds?.Append(SessionManager.AccountId()).ToArray() ?? new int[] { SessionManager.AccountId() };
                }
                else
                {
                    // Disabling removes every copy of the account id and runs no rollback scripts;
                    // those run only in ClearModule.
                    plugIn.AcountIds = (plugIn.AcountIds ?? new int[0]).Where(a => a != SessionManager.AccountId()).ToArray();
                }
                // In the enable branch the load file is rewritten only after both script sets
                // succeeded.
                PlugInManager.SavePluginLoadFile(plugIn, PlugInOperate.Edit);
            }
            catch (System.Exception ex)
            {
                Log.Log(LogLevel.Error, ex.Message, ex);
                returnObj["msg"] = "启用失败！" + ex.Message;
                returnObj["re"] = 500;
            }
            return returnObj;
        }
        [WebMethod]
        public HashObject ImportModule(string path)
        {
            var returnObj = new HashObject();
            returnObj["msg"] = "操作成功！";
            returnObj["re"] = 0;
            try
            {
                // path is relative to the content root and must resolve strictly inside it, so ..
                // segments leading out, and the content root itself, are rejected.
                var rootPath = Path.Combine(HttpContextHelper.ContentRootPath, path);
                if (!IsInsideFolder(rootPath, HttpContextHelper.ContentRootPath) || !Directory.Exists(rootPath))
                {
                    returnObj["msg"] = "插件目录不存在！";
                    returnObj["re"] = 400;
                    return returnObj;
                }
                var jsonArray = Directory.GetFiles(rootPath, PlugInManager.PlugInConfigFile, SearchOption.AllDirectories);
                // Exactly one config file is allowed in the whole tree, so a folder holding
                // several plugins is refused.
                if (jsonArray.Length != 1)
                {
                    returnObj["msg"] = "插件Json不存在或插件目录不正确！";
                    returnObj["re"] = 400;
                    return returnObj;
                }
                var jsonPath = jsonArray[0];
                var json = File.ReadAllText(jsonPath);
                if (string.IsNullOrEmpty(json))
                {
                    returnObj["msg"] = "插件配置信息不正确！";
                    returnObj["re"] = 400;
                    return returnObj;
                }
                var plugIn = json.ToObject<PlugInConfig>();
                // The first file named MainDllName.dll at any depth is loaded, and no sql scripts
                // run on import.
                var dllPath = Directory.GetFiles(rootPath, plugIn.MainDllName + ".dll", SearchOption.AllDirectories);
                if (dllPath.Length == 0)
                {
                    returnObj["msg"] = "插件链接库不存在！";
                    returnObj["re"] = 400;
                    return returnObj;
                }
                var dll = dllPath[0];
                Platform.RegisterPathMap(plugIn.Routing, plugIn.MainDllName);
                IPlugInModuleManager manager = IocInstance.Resolve<IPlugInModuleManager>();
                var menukey = manager.RunTimeAddModuleByPath(dll);
                if (string.IsNullOrEmpty(menukey))
                {
                    returnObj["msg"] = "未获取到正确的链接库文件！请重试！";
                    returnObj["re"] = 500;
                    return returnObj;
                }
                // No ZipPath is stored, so a later DeteleModule deletes no upload folder for an
                // imported plugin.
                PlugInManager.SavePluginLoadFile(new PlugInConfig()
                {
                    MainDllName = plugIn.MainDllName,
                    ModuleName = plugIn.ModuleName,
                    Routing = plugIn.Routing,
                    MenuKey = menukey
                }, PlugInOperate.Add);
            }
            catch (Exception ex)
            {
                Log.Log(LogLevel.Error, ex.Message, ex);
                returnObj["msg"] = "引入失败！" + ex.Message;
                returnObj["re"] = 500;
            }
            return returnObj;
        }
       
        [WebMethod]
        public HashObject ClearModule(string path, string maindllname)
        {
            var returnObj = new HashObject();
            returnObj["msg"] = "操作成功！";
            returnObj["re"] = 0;
            try
            {
                var fullname = Path.Combine(HttpContextHelper.ContentRootPath, path);
                if (!IsInsideFolder(fullname, HttpContextHelper.ContentRootPath) || !Directory.Exists(fullname))
                {
                    returnObj["msg"] = "插件目录不存在！";
                    returnObj["re"] = 400;
                    return returnObj;
                }
                // root is the plugin folder named by maindllname, whose sql_rollback scripts run;
                // fullname is the folder that is deleted.
                var root = Path.Combine(HttpContextHelper.ContentRootPath, PlugInManager.PlugInPath, maindllname);
                // All three checks must pass. maindllname may not lead out of the plugin path,
                // path must lie strictly inside the plugin path, and maindllname plus .dll must
                // stay inside that folder. For example, a maindllname such as ..\\x resolves root
                // outside the plugin path and is refused.
                if (!IsInsideFolder(root, Path.Combine(HttpContextHelper.ContentRootPath, PlugInManager.PlugInPath))
                    || !IsInsideFolder(fullname, Path.Combine(HttpContextHelper.ContentRootPath, PlugInManager.PlugInPath))
                    || !IsInsideFolder(Path.Combine(fullname, maindllname + ".dll"), fullname))
                {
                    returnObj["msg"] = "未找到该插件数据！";
                    returnObj["re"] = 400;
                    return returnObj;
                }
                // Rollback scripts mirror the install layout, sql_rollback\\主库 then
                // sql_rollback\\业务库, each in its own transaction. A failure returns before any
                // file is deleted.
                var masterSqlDirectory = Path.Combine(root, "sql_rollback", "主库");
                if (Directory.Exists(masterSqlDirectory))
                {
                    using (var orm = IocInstance.Resolve<IDbContextFactory>().CreateFxMaster())
                    {
                        orm.BeginTransaction();
                        try
                        {
                            var files = Directory.GetFiles(masterSqlDirectory, "*.sql", SearchOption.AllDirectories);
                            foreach (var file in files)
                            {
                                var sqltext = File.ReadAllText(file);
                                orm.ExecuteCommandWithGo(sqltext, null, orm.Transaction);
                            }
                            orm.Commit();
                        }
                        catch (Exception ex)
                        {
                            orm.Rollback();
                            Log.Log(LogLevel.Error, ex.Message, ex);
                            returnObj["msg"] = "执行主库脚本报错！";
                            returnObj["re"] = 500;
                            return returnObj;
                        }

                    }

                }
                var businessSqlDirectory = Path.Combine(root, "sql_rollback", "业务库");
                if (Directory.Exists(businessSqlDirectory))
                {
                    using (var orm = IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        orm.BeginTransaction();
                        try
                        {

                            var files = Directory.GetFiles(businessSqlDirectory, "*.sql", SearchOption.AllDirectories);
                            foreach (var file in files)
                            {
                                var sqltext = File.ReadAllText(file);
                                orm.ExecuteCommandWithGo(sqltext, null, orm.Transaction);
                            }
                            orm.Commit();
                        }
                        catch (Exception ex)
                        {
                            orm.Rollback();
                            Log.Log(LogLevel.Error, ex.Message, ex);
                            returnObj["msg"] = "执行业务库脚本报错！";
                            returnObj["re"] = 500;
                            return returnObj;
                        }

                    }

                }
                // The dll is deleted first and then the whole folder. An
                // UnauthorizedAccessException from either delete is reported with re 501 and no
                // log entry; other failures are logged with re 500.
                File.Delete(Path.Combine(fullname, maindllname + ".dll"));
                Directory.Delete(fullname, true);
            }
            catch(UnauthorizedAccessException)
            {
                returnObj["msg"] = "清理失败！当前插件已加载在程序中，请重启IIS后进行清理！";
                returnObj["re"] = 501;
            }
            catch (Exception ex)
            {
                Log.Log(LogLevel.Error, ex.Message, ex);
                returnObj["msg"] = "清理失败！"+ex.Message;
                returnObj["re"] = 500;
            }
            return returnObj;
        }

        /// <summary>
        /// Resolves both paths and appends a separator to the base, so the candidate must lie
        /// strictly below it. With base C:\\app, C:\\app\\p passes, while C:\\app itself and
        /// C:\\app2\\p fail. An empty base means the current directory, and case is ignored.
        /// </summary>
        private static bool IsInsideFolder(string candidate, string baseFolder)
        {
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(candidate).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        private bool IsAppPlugInModule(Type type)
        {
            var typeInfo = type.GetTypeInfo();
            return type.IsDefined(typeof(PlugInStartupAttribute), true)
                && typeInfo.IsClass
                && !typeInfo.IsAbstract
                && !typeInfo.IsGenericType
                && typeof(PlugInModule).IsAssignableFrom(type);
        }
        [WebMethod]
        public HashObject DeteleModule(string maindllname)
        {
            var returnObj = new HashObject();
            returnObj["msg"] = "删除成功！";
            returnObj["re"] = 0;
            try
            {
                var plugIn = PlugInManager.GetPlugins().Where(a => !a.IsSys).FirstOrDefault(a => a.MainDllName == maindllname);
                if (plugIn == null)
                {
                    returnObj["msg"] = "未找到该插件数据！";
                    returnObj["re"] = 500;
                    return returnObj;
                }
                // The route is unmapped first, then the assembly at PlugInPath\\name\\name.dll is
                // disposed, then the upload folder is removed. The plugin folder itself stays on
                // disk until ClearModule.
                var path = Path.Combine(HttpContextHelper.ContentRootPath, PlugInManager.PlugInPath, plugIn.MainDllName, plugIn.MainDllName + ".dll");
                Platform.CancelPathMap(plugIn.Routing);
                IPlugInModuleManager manager = IocInstance.Resolve<IPlugInModuleManager>();
                manager.RunTimeDisposeModule(path);
                // The load-file entry is removed only when the file deletion succeeded. On failure
                // the route is already unmapped and the module disposed, yet the entry remains.
                if (DeleteModuleFile(plugIn.ZipPath))
                {
                    PlugInManager.SavePluginLoadFile(plugIn, PlugInOperate.Del);
                }
                else
                {
                    returnObj["msg"] = "删除文件失败！请稍后重试！";
                    returnObj["re"] = 500;
                }
            }
            catch (Exception ex)
            {
                Log.Log(LogLevel.Error, ex.Message, ex);
                returnObj["msg"] = "删除失败！请重试！";
                returnObj["re"] = 500;
            }
            return returnObj;
        }

        private bool DeleteMoveModuleFile(string modulePath)
        {
            var parentParth = Path.GetDirectoryName(modulePath);
            DirectoryInfo xc_dir = new DirectoryInfo(parentParth);
            if (xc_dir.Exists)
            {
                xc_dir.Delete(true);
            }
            return true;
        }
        /// <summary>
        /// Deletes the upload folder that held the zip, which is the directory part of zipPath
        /// under the content root. An empty zipPath, as for imported plugins, deletes nothing and
        /// counts as success, and any exception is logged and returns false.
        /// </summary>
        private bool DeleteModuleFile(string zipPath)
        {
            if (!string.IsNullOrEmpty(zipPath))
            {
                try
                {
                    var parentParth = Path.GetDirectoryName(zipPath);
                    if (Directory.Exists(parentParth))
                    {
                        Directory.Delete(Path.Combine(HttpContextHelper.ContentRootPath, parentParth), true);
                    }
                }
                catch (Exception ex)
                {
                    Log.Log(LogLevel.Error, "删除文件失败!zipPath:" + zipPath, ex);
                    return false;
                }
            }
            return true;
        }
    }
}

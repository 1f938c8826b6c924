/*
 * Manages DiyModule plug-ins from a page. Initialize gives the page a DiyModuleManageDataSource
 * built from its parameters. Two web methods switch a module on or off for the signed-in account
 * or remove it entirely. Both open a master database context from the IoC container and answer
 * with a HashObject whose re is 0 on success or 500 on failure, with msg as the text to show.
 */
using Galbenia.CalbeLix.Extensioins.PlugIn;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Gspx.Middleware;
using Galbenia.Web.Script;
using Galbenia.Web.Validation.Validators;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;

namespace TelriDor.Web
{
    public class DiyModuleManage : ParamsPagerController<DiyModuleManageDataParams>
    {
        public override void Initialize()
        {
            base.Initialize();

            this.Context["DataSource"] = new DiyModuleManageDataSource(this.pageParams);
        }

        /// <summary>
        /// When type is true, a row linking moduleId to the session's account is inserted; when
        /// false, that row is deleted. The account always comes from SessionManager and never from
        /// the caller. Exceptions are logged and returned as re 500 with their message appended,
        /// instead of being thrown.
        /// </summary>
        [WebMethod]
        public HashObject EnableModule(long moduleId, bool type)
        {
            HashObject re = new HashObject();
            re["msg"] = "操作成功！";
            re["re"] = 0;

            try
            {
                using (var db = IocInstance.Resolve<IDbContextFactory>().CreateFxMaster())
                {
                    string coldSql = "";
                    if (type)
                    {
                        coldSql = $"INSERT INTO FMD_DiyModuleManage ([ModuleId],[AccountId]) VALUES (@ModuleId ,@AccountId);";
                    }
                    else
                    {
                        coldSql = $"delete from FMD_DiyModuleManage where ModuleId=@moduleId and AccountId=@accountId;";
                    }


                    db.Execute(coldSql, new { moduleId, accountId = SessionManager.AccountId() }, transaction: db.Transaction);
                }
            }
            catch (Exception ex)
            {
                this.Log.Error(ex.Message, ex);
                re["msg"] = "启用失败！" + ex.Message;
                re["re"] = 500;
            }

            return re;
        }

        /// <summary>
        /// True only for a concrete, non-generic class that carries PlugInStartupAttribute
        /// (inherited ones count, since the second argument is true) and is assignable to
        /// PlugInModule.
        /// </summary>
        private bool IsAppPlugInModule(Type type)
        {
            TypeInfo typeInfo = type.GetTypeInfo();
            return type.IsDefined(typeof(PlugInStartupAttribute), true)
                && typeInfo.IsClass
                && !typeInfo.IsAbstract
                && !typeInfo.IsGenericType
                && typeof(PlugInModule).IsAssignableFrom(type);
        }
        /// <summary>
        /// 删除可插拔模块
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [WebMethod]
        public HashObject DeteleModule(long id)
        {
            HashObject re = new HashObject();
            re["msg"] = "删除成功！";
            re["re"] = 0;

            using (var db = IocInstance.Resolve<IDbContextFactory>().CreateFxMaster())
            {
                db.BeginTransaction();

                try
                {
                    string coldSql = "select maindllname,routing,zippath from FMD_DiyModule where id=@id;";
                    dynamic dbEntity = db.QueryFirstOrDefault(coldSql, new { id }, transaction: db.Transaction);
                    // A missing record returns 500 before anything is changed.
                    if (dbEntity == null)
                    {
                        re["msg"] = "未找到该插件数据！";
                        re["re"] = 500;
                        return re;
                    }
                    // For maindllname Abc this is <BaseDirectory>\extends\Abc\Abc.dll, the path
                    // passed to RunTimeDisposeModule below.
                    dynamic fullDllPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "extends", dbEntity.maindllname, dbEntity.maindllname + ".dll");

                    //注销程序集的路径映射

                    Platform.CancelPathMap(dbEntity.routing);

                    //调用可插拔模块卸载方法
                    IPlugInModuleManager _pluginModuleManager = IocInstance.Resolve<IPlugInModuleManager>();
                    // The route is unmapped and the module disposed before the database rows are
                    // touched, and neither rollback below undoes these two steps.
                    _pluginModuleManager.RunTimeDisposeModule(fullDllPath);

                    //删除该插件数据
                    coldSql = "delete from FMD_DiyModule where id=@id;delete from FMD_DiyModuleManage where ModuleId=@id;";
                    // One batch deletes the module row and all of its per-account rows inside the
                    // transaction, so they are removed together or not at all.
                    db.Execute(coldSql, new { id }, transaction: db.Transaction);

                    //删除插件文件
                    if (DeleteModuleFile(dbEntity.zippath))
                    {
                        db.Commit();
                    }
                    else
                    {
                        db.Rollback();
                        re["msg"] = "删除文件失败！请稍后重试！";
                        re["re"] = 500;
                    }

                    //释放应用程序域，卸载程序集
                    HttpRuntime.UnloadAppDomain();
                }
                catch (Exception ex)
                {
                    // Unlike EnableModule, this reply carries a fixed message; the exception text
                    // goes only to the log.
                    db.Rollback();
                    this.Log.Error(ex.Message, ex);
                    re["msg"] = "删除失败！请重试！";
                    re["re"] = 500;
                }
            }
            return re;
        }

        /// <summary>
        /// 删除可移动模块 文件
        /// </summary>
        /// <param name="modulePath"></param>
        /// <returns></returns>
        private bool DeleteMoveModuleFile(string modulePath)
        {
            // Removes the whole folder containing modulePath, with its contents. A missing folder
            // is skipped and IO errors propagate, so the result is true whenever the method
            // returns.
            DirectoryInfo directoryInfo = new DirectoryInfo(Path.GetDirectoryName(modulePath));
            if (directoryInfo.Exists)
            {
                directoryInfo.Delete(true);
            }
            return true;
        }
        /// <summary>
        /// 删除模块zip文件
        /// </summary>
        /// <returns></returns>
        private bool DeleteModuleFile(string zipPath)
        {
            if (!string.IsNullOrEmpty(zipPath))
            {
                try
                {
                    var dirPath = Path.Combine(HttpContext.Current.Request.PhysicalApplicationPath, Path.GetDirectoryName(zipPath));
                    if (System.IO.Directory.Exists(dirPath))
                    {
                        System.IO.Directory.Delete(dirPath, true);
                    }
                }
                catch (Exception ex)
                {
                    this.Log.Error("删除文件失败!zipPath:" + zipPath, ex);
                    return false;
                }

            }
            return true;
        }

        /// <summary>
        /// Upload form model; the NotEmpty validator marks fileImg as required.
        /// </summary>
        public class FileInfo
        {
            [NotEmpty]
            public HttpPostedFile fileImg;

        }
    }
}

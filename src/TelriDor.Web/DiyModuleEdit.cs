/*
 * Installs custom extension modules in two calls. UpLoadSaveData stores the uploaded zip in a
 * fresh GUID folder under FilePath and unpacks it. It requires a bin folder and ModuleConfig.json,
 * then returns the config's values plus a zippath. SaveData takes those values back as a FileInfo.
 * Inside one master-database transaction it runs the zip's SQL scripts, copies bin into
 * extends\<MainDllName>, registers the route and loads the DLL, then writes the FMD_DiyModule row
 * and clears its role links. Replies carry re 0 on success, 500 on failure, and msg as the text to
 * show.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Galbenia;
using Galbenia.Configuration;
using Galbenia.CalbeLix.Extensioins.PlugIn;
using Galbenia.Web.Ajax;
using Galbenia.Web.Gspx.Middleware;
using Galbenia.Web.Script;
using Galbenia.Web.Validation.Validators;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.UI.Tools.Excel;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using JalviTec;

namespace TelriDor.Web
{
    public class DiyModuleEdit : ParamsPagerController<DiyModule>
    {
        /// <summary>
        /// The path is relative to the application's physical path. Both the upload folders and the
        /// containment check in ResolveUploadDir are rooted here.
        /// </summary>
        internal string FilePath = AppSettings.GetString("UploadFilePath", @"UploadFiles\DiyModules\");

        public override void Initialize()
        {
            base.Initialize();
            // Type 1 shows a blank DiyModule with a placeholder attachment label. Any other value
            // shows the page parameters and the zip's file name.
            if (pageParams.Type == 1)
            {
                Context["DataSource"] = new DiyModule();
                Context["fileZipStr"] = "附件选择";
                return;
            }
            Context["DataSource"] = pageParams;
            Context["fileZipStr"] = System.IO.Path.GetFileName(pageParams.ZipPath);
        }

        [WebMethod]
        public HashObject SaveData(FileInfo fileInfo)
        {
            HashObject rData = new HashObject();
            rData["msg"] = "保存成功！";
            rData["re"] = 0;
            using (IDbContext mainContext = IocInstance.Resolve<IDbContextFactory>().CreateFxMaster())
            {
                // The transaction begins before MoveModuleFile because the master-database scripts
                // run inside it and roll back with it. The business-database scripts commit in
                // their own transaction, and the files copied into extends stay, so a rollback
                // here undoes neither.
                mainContext.BeginTransaction();
                try
                {
                    // MainDllName becomes both a folder name and a file name under extends, so it
                    // must be a single plain name.
                    if (!IsPlainFileName(fileInfo.MainDllName))
                    {
                        throw new ArgumentException("主Dll名称无效！");
                    }
                    //处理附件中的Sql
                    MoveModuleFile(fileInfo.ZipPath, fileInfo.MainDllName, mainContext);
                    //路径映射
                    Platform.RegisterPathMap(fileInfo.Routing, fileInfo.MainDllName);
                    //动态加载链接库
                    var key = IocInstance.Resolve<IPlugInModuleManager>().RunTimeAddModuleByPath(System.IO.Path.Combine(HttpContext.Current.Request.PhysicalApplicationPath, "extends", fileInfo.MainDllName, fileInfo.MainDllName + ".dll"));
                    // The DLL path is extends\<MainDllName>\<MainDllName>.dll, the folder
                    // MoveModuleFile filled from bin, so the zip's bin must hold that file at its
                    // top level. An empty key rolls back and returns 500.
                    if (string.IsNullOrEmpty(key))
                    {
                        mainContext.Rollback();
                        rData["msg"] = "未获取到正确的链接库文件！请重试！";
                        rData["re"] = 500;
                        return rData;
                    }
                    // MenuKey must be set before the INSERT, which binds @MenuKey. The UPDATE
                    // leaves the stored MenuKey unchanged.
                    fileInfo.MenuKey = key;
                    //保存主数据
                    string sql = string.Empty;
                    // An Id above 0 updates the existing row. Otherwise a row is inserted disabled
                    // (Enable 0), with LoadOrder one past the current maximum: 1 on an empty
                    // table, 4 when the highest is 3. SCOPE_IDENTITY then supplies the new Id.
                    if (fileInfo.Id > 0)
                    {
                        sql = @"Update FMD_DiyModule set ModuleName=@ModuleName,Routing=@Routing,MainDllName=@MainDllName,ZipPath=@ZipPath where ID=@ID;";
                        mainContext.Execute(sql, fileInfo, mainContext.Transaction);
                    }
                    else
                    {
                        sql = @"INSERT INTO FMD_DiyModule ([ModuleName],[Routing],[MainDllName],[MenuKey],[ZipPath],[Enable],[LoadOrder]) VALUES (@ModuleName ,@Routing,@MainDllName,@MenuKey,@ZipPath,0,(select isnull(Max(LoadOrder),0)+1 from FMD_DiyModule));select SCOPE_IDENTITY();";
                        fileInfo.Id = mainContext.ExecuteScalar<int>(sql, fileInfo, mainContext.Transaction);
                    }
                    //删除角色关联
                    sql = @"delete from FMD_DiyModuleManage where ModuleId=@ModuleId";
                    // This also runs for a new row, where it matches nothing. For an updated
                    // module it removes every role link.
                    mainContext.Execute(sql, new { ModuleId = fileInfo.Id }, mainContext.Transaction);
                    mainContext.Commit();
                }
                catch (Exception e)
                {
                    // Any exception ends here, including the ArgumentException from
                    // IsPlainFileName or ResolveUploadDir, with msg replaced and re set to 500.
                    mainContext.Rollback();
                    this.Log.Log(LogLevel.Fatal, e.Message, e);
                    rData["msg"] = "保存失败！请重试！";
                    rData["re"] = 500;
                    return rData;
                }
            }
            return rData;
        }

        [WebMethod]
        public HashObject UpLoadSaveData(FileInfo fileInfo)
        {
            HashObject returnObj = new HashObject();
            returnObj["msg"] = "附件上传成功！";
            returnObj["re"] = 0;
            var fileZip = fileInfo.fileZip;
            // A new GUID folder per upload keeps zips with the same name apart, and lets the catch
            // delete everything this call wrote.
            Guid gui = Guid.NewGuid();
            string guidFile = gui.ToString();
            string serverPathDir = System.IO.Path.Combine(HttpContext.Current.Request.PhysicalApplicationPath, this.FilePath, guidFile);
            try
            {
                if (!Directory.Exists(serverPathDir))
                {
                    Directory.CreateDirectory(serverPathDir);
                }
                // GetFileName drops any client-side path, so the zip lands directly in the GUID
                // folder.
                string serveFilertPath = System.IO.Path.Combine(serverPathDir, System.IO.Path.GetFileName(fileZip.FileName));
                using (FileStream fileWrite = new FileStream(serveFilertPath, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                {
                    fileZip.InputStream.CopyTo(fileWrite);
                    fileWrite.Close();
                }
                //解压文件
                if (ExcelHelper.UnpackZip(serveFilertPath, serverPathDir))
                {
                    //判断压缩文件
                    if (!CheckUnpackZip(serverPathDir, returnObj))
                    {
                        // A failed check deletes the whole GUID folder. CheckUnpackZip has already
                        // set msg and re.
                        ClearModuleFile(serverPathDir);
                        return returnObj;
                    }
                    //读取配置文件
                    var configStr = System.IO.File.ReadAllText(System.IO.Path.Combine(serverPathDir, "ModuleConfig.json"));
                    // Each top-level config entry is copied into the reply under its own key, next
                    // to msg and re.
                    var configData = configStr.ToObject().ToHashObject();
                    foreach (var item in configData)
                    {
                        returnObj[item.Key] = item.Value;
                    }
                    // zippath is set after the config copy, so it overrides any zippath in
                    // ModuleConfig.json. The value is relative, e.g.
                    // UploadFiles\DiyModules\<guid>\m.zip, the form ResolveUploadDir later
                    // expects.
                    returnObj["zippath"] = System.IO.Path.Combine(FilePath, guidFile, System.IO.Path.GetFileName(fileZip.FileName));

                }

            }
            catch (Exception e)
            {
                this.Log.Log(LogLevel.Fatal, e.Message, e);
                ClearModuleFile(serverPathDir);
                returnObj["msg"] = "附件上传失败！请重试！";
                returnObj["re"] = 500;
                return returnObj;
            }
            return returnObj;
        }

        /// <summary>
        /// 升级应用程序或者账套
        /// </summary>
        /// <param name="zipPath"></param>
        /// <param name="key"></param>
        /// <param name="mainDb"></param>
        /// <returns></returns>
        private bool MoveModuleFile(string zipPath, string key, IDbContext mainDb)
        {
            // An empty zipPath skips every step and returns true.
            if (!string.IsNullOrEmpty(zipPath))
            {
                string baseDir = ResolveUploadDir(zipPath);
                // The sql folder may hold one subfolder for the master database and one for the
                // business database. Either may be missing, and the scripts in each run in the
                // order Directory.GetFiles returns them.
                var sqlPath = System.IO.Path.Combine(HttpContext.Current.Request.PhysicalApplicationPath, baseDir, "sql");
                if (System.IO.Directory.Exists(sqlPath))
                {
                    var mainPath = System.IO.Path.Combine(sqlPath, "主库");
                    if (System.IO.Directory.Exists(mainPath))
                    {
                        foreach (var item in System.IO.Directory.GetFiles(mainPath))
                        {
                            // ToLower makes the .sql test case-insensitive, and files with any
                            // other extension are ignored.
                            if (item.ToLower().Trim().EndsWith(".sql"))
                            {
                                // GO is a batch separator for client tools, not T-SQL. Lines
                                // holding only GO, in any case and padded with whitespace, are
                                // blanked, and the whole file runs as one batch in the master
                                // transaction.
                                string upsql = Regex.Replace(System.IO.File.ReadAllText(item), @"^\s*GO\s*$", "", RegexOptions.Multiline | RegexOptions.IgnoreCase);
                                mainDb.Execute(upsql, null, mainDb.Transaction);
                            }
                        }
                    }
                    var subPath = System.IO.Path.Combine(sqlPath, "业务库");
                    if (System.IO.Directory.Exists(subPath))
                    {
                        using (IDbContext subDB = IocInstance.Resolve<IDbContextFactory>().Create())
                        {
                            // All business scripts share one transaction of their own. Any failure
                            // rolls them all back, logs the exception and returns false.
                            subDB.BeginTransaction();
                            try
                            {
                                foreach (var item in System.IO.Directory.GetFiles(subPath))
                                {
                                    if (item.ToLower().Trim().EndsWith(".sql"))
                                    {
                                        string upsql = Regex.Replace(System.IO.File.ReadAllText(item), @"^\s*GO\s*$", "", RegexOptions.Multiline | RegexOptions.IgnoreCase);
                                        subDB.Execute(upsql, null, subDB.Transaction);
                                    }
                                }
                                subDB.Commit();
                            }
                            catch (Exception e)
                            {
                                subDB.Rollback();
                                this.Log.Log(LogLevel.Fatal, e.Message, e);
                                return false;
                            }
                        }
                    }
                }
                //目标主应用程序的extend的目录
                var binPath = System.IO.Path.Combine(HttpContext.Current.Request.PhysicalApplicationPath, baseDir, "bin");
                // The whole bin tree is copied into extends\<key>, creating that folder first, and
                // existing files are overwritten.
                if (System.IO.Directory.Exists(binPath))
                {
                    var appMdPath = System.IO.Path.Combine(HttpContext.Current.Request.PhysicalApplicationPath, "extends", key);
                    if (!System.IO.Directory.Exists(appMdPath))
                    {
                        System.IO.Directory.CreateDirectory(appMdPath);
                    }
                    CopyDireToDire(binPath, appMdPath);
                }
            }
            return true;
        }

        /// <summary>
        /// 整个文件夹的文件复制至某个目录
        /// </summary>
        /// <param name="sourceDir">要复制的文件目录</param>
        /// <param name="destDir">粘贴的目录</param>
        public void CopyDireToDire(string sourceDir, string destDir)
        {
            //获取所有文件列表
            DirectoryInfo root = new DirectoryInfo(sourceDir);
            List<System.IO.FileInfo> allFile = new List<System.IO.FileInfo>();
            GetFileList(root, allFile);
            //获取源文件目录结构
            List<DirectoryInfo> allDir = new List<DirectoryInfo>();
            GetDirList(root, allDir);

            //在目标目录创建相同目录结构
            foreach (DirectoryInfo temp in allDir)
            {
                // Target paths come from replacing sourceDir in each FullName with destDir, so
                // sourceDir must be spelled the way FullName spells it. binPath comes from a
                // GetFullPath result, so it matches.
                string targetDir = temp.FullName.Replace(sourceDir, destDir);
                if (!Directory.Exists(targetDir))
                {
                    Directory.CreateDirectory(targetDir);
                }
            }
            //循环复制文件
            foreach (System.IO.FileInfo temp in allFile)
            {

                // All folders already exist at this point, so every File.Copy finds its target
                // folder.
                string sourcePath = temp.FullName;
                string targetPath = sourcePath.Replace(sourceDir, destDir);
                File.Copy(sourcePath, targetPath, true);
            }
        }

        //迭代获取指定目录下的所有文件
        private static void GetFileList(DirectoryInfo dir, List<System.IO.FileInfo> fileList)
        {
            // Works depth-first: this folder's files, then each subfolder in turn. The list holds
            // files only, never folders.
            fileList.AddRange(dir.GetFiles());
            foreach (var item in dir.GetDirectories())
            {
                GetFileList(item, fileList);
            }
        }

        //迭代获取指定目录下的所有子目录结构
        private static void GetDirList(DirectoryInfo dir, List<DirectoryInfo> dirList)
        {
            // Only subfolders are added, never dir itself, so the top folder must already exist at
            // the destination, as MoveModuleFile ensures.
            dirList.AddRange(dir.GetDirectories());
            foreach (var item in dir.GetDirectories())
            {
                GetDirList(item, dirList);
            }
        }

        private static bool IsPlainFileName(string name)
        {
            // Rejects null or empty names, any character in GetInvalidFileNameChars (which
            // includes the path separators), and the names "." and "..". This keeps the value a
            // single path segment.
            return !string.IsNullOrEmpty(name)
                && name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) < 0
                && name != "." && name != "..";
        }

        private string ResolveUploadDir(string zipPath)
        {
            string appPath = HttpContext.Current.Request.PhysicalApplicationPath;
            // The trailing separator stops the prefix test from matching a sibling folder whose
            // name merely starts the same way, such as DiyModulesOld.
            string root = System.IO.Path.GetFullPath(System.IO.Path.Combine(appPath, this.FilePath));
            if (!root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
            {
                root += System.IO.Path.DirectorySeparatorChar;
            }
            string dir = System.IO.Path.GetFullPath(System.IO.Path.Combine(appPath, System.IO.Path.GetDirectoryName(zipPath) ?? string.Empty));
            // Adding the separator to dir also accepts a zip lying directly in the root, and the
            // comparison ignores case. Example: UploadFiles\DiyModules\<guid>\m.zip resolves to
            // <app>\UploadFiles\DiyModules\<guid>, which starts with the root and is returned.
            if (!(dir + System.IO.Path.DirectorySeparatorChar).StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("压缩文件路径无效！");
            }
            return dir;
        }

        private void ClearModuleFile(string path)
        {
            // A missing folder is not an error; an existing one is deleted with all its contents.
            if (System.IO.Directory.Exists(path))
            {
                System.IO.Directory.Delete(path, true);
            }
        }

        private bool CheckUnpackZip(string path, HashObject returnObj)
        {
            // bin is checked first, so a zip lacking both reports only the missing bin folder.
            if (!System.IO.Directory.Exists(System.IO.Path.Combine(path, "bin")))
            {
                returnObj["msg"] = "附件解压失败！不存在【bin】目录！"; returnObj["re"] = 500;
                return false;
            }
            if (!System.IO.File.Exists(System.IO.Path.Combine(path, "ModuleConfig.json")))
            {
                returnObj["msg"] = "附件解压失败！不存在【ModuleConfig.json】文件！"; returnObj["re"] = 500;
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// These are the edit page's parameters. Initialize reads Type and, for an existing module,
    /// ZipPath.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class DiyModule : IPageParams
    {
        /// <summary>
        /// 主键Id
        /// </summary>
        public long Id
        { get; set; }

        /// <summary>
        /// 模块名称
        /// </summary>
        public string ModuleName
        { get; set; }
        /// <summary>
        /// 链接
        /// </summary>
        public string Routing
        { get; set; }
        /// <summary>
        /// 主Dll
        /// </summary>
        public string MainDllName
        { get; set; }
        /// <summary>
        /// 压缩文件路径
        /// </summary>
        public string ZipPath
        { get; set; }


        /// <summary>
        /// 窗口类型
        /// </summary>
        public int Type
        { get; set; }
    }

    /// <summary>
    /// This class's name hides System.IO.FileInfo inside this namespace, which is why the code
    /// above writes System.IO.FileInfo in full. Its property names supply the @-parameters of
    /// SaveData's SQL.
    /// </summary>
    public class FileInfo
    {
        /// <summary>
        /// 主键Id
        /// </summary>
        public long Id
        { get; set; }
        /// <summary>
        /// 模块名称
        /// </summary>
        public string ModuleName
        { get; set; }
        /// <summary>
        /// 链接
        /// </summary>
        public string Routing
        { get; set; }
        /// <summary>
        /// 主Dll
        /// </summary>
        public string MainDllName
        { get; set; }
        /// <summary>
        /// 压缩文件路径
        /// </summary>
        public string ZipPath
        { get; set; }
        /// <summary>
        /// 动态加载的链接库的菜单Key
        /// </summary>
        public string MenuKey
        { get; set; }

        /// <summary>
        /// 附件
        /// </summary>
        [NotEmpty]
        public HttpPostedFile fileZip;
    }

}

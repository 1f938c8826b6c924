/*
 * Backs the page that adds a plugin module from an uploaded zip in two round trips. UpLoadSaveData
 * stores the zip in a fresh GUID folder under FilePath and unpacks it. It checks for a bin folder
 * and the plugin config file, then returns the config fields plus a zippath relative to the
 * content root. SaveData receives those values back and validates them. It copies the unpacked
 * sql, sql_rollback, bin and config into the plugin folder named after MainDllName, maps the
 * route, loads the assembly and records it in the plugin load file. Every reply is a HashObject
 * whose re is 0 on success and 500 on failure, with msg for display.
 */
using Galbenia.CalbeLix.Extensioins.PlugIn;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Configuration;
using Galbenia.Web.Gspx.Middleware;
using Galbenia.Web.Script;
using Galbenia.Web.Validation.Validators;
using TelriDor;
using TelriDor.Web.CoreModules.UI.Tools.Excel;
using TelriDor.Web.FrameWorks;
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Generic;
using System.IO;
using TelriDor.Web.Core.Plugin;

namespace TelriDor.Web.ReportModules.PlugIn
{
    public class DiyModuleCenter : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }

    public class DiyModuleEdit : TelriDor.Web.Core.Pages.ParamsPagerController<DiyModule>
    {
        /// <summary>
        /// Upload folder relative to the content root, read from the UploadFilePath setting with a
        /// fallback. It is used both to build disk paths and to check that a zippath sent back to
        /// SaveData still points inside it.
        /// </summary>
        internal string FilePath = GalbeniaWebSection.AppSettings.GetString("UploadFilePath", "UploadFiles\\DiyModules\\");
        public override void Initialize()
        {
            base.Initialize();
            // A Type of 1 starts from a blank DiyModule with a placeholder label for the
            // attachment; any other value shows the passed module and the bare file name of its
            // ZipPath.
            if (pageParams.Type == 1)
            {
                Context["DataSource"] = new DiyModule();
                Context["fileZipStr"] = "附件选择";
            }
            else
            {
                Context["DataSource"] = pageParams;
                Context["fileZipStr"] = Path.GetFileName(pageParams.ZipPath);
            }
        }

        [WebMethod]
        public HashObject SaveData(FileInfo fileInfo)
        {
            var returnObj = new HashObject();
            returnObj["msg"] = "保存成功！";
            returnObj["re"] = 0;
            try
            {
                // MainDllName must be a bare name because it becomes a folder and file name under
                // the plugin path. For example, "..\\x" fails because GetFileName returns "x", and
                // "." and ".." are refused outright. A non-empty ZipPath must resolve inside the
                // upload folder; an empty one skips the check, and MoveModuleFile then copies
                // nothing.
                if (fileInfo.MainDllName != Path.GetFileName(fileInfo.MainDllName) || fileInfo.MainDllName == ".." || fileInfo.MainDllName == "."
                    || (!string.IsNullOrEmpty(fileInfo.ZipPath) && !IsUnderUploadPath(fileInfo.ZipPath)))
                {
                    returnObj["msg"] = "插件信息不正确！请重试！";
                    returnObj["re"] = 500;
                    return returnObj;
                }
                // Files are copied before the assembly is loaded because the path built below
                // points at the copy in the plugin folder, not at the upload folder.
                MoveModuleFile(fileInfo.ZipPath, fileInfo.MainDllName);
                Platform.RegisterPathMap(fileInfo.Routing, fileInfo.MainDllName);
                IPlugInModuleManager manager = IocInstance.Resolve<IPlugInModuleManager>();
                var menukey = manager.RunTimeAddModuleByPath(Path.Combine(HttpContextHelper.ContentRootPath, PlugInManager.PlugInPath, fileInfo.MainDllName, fileInfo.MainDllName + ".dll"));
                // An empty menu key is treated as failure. Nothing is written to the load file,
                // while the copied files and the route mapping stay in place.
                if (string.IsNullOrEmpty(menukey))
                {
                    returnObj["msg"] = "未获取到正确的链接库文件！请重试！";
                    returnObj["re"] = 500;
                    return returnObj;
                }
                fileInfo.MenuKey = menukey;
                // The config is saved only after a menu key came back, with that key and the
                // ZipPath that DeteleModule later uses to find the upload folder.
                PlugInManager.SavePluginLoadFile(new PlugInConfig()
                {
                    MainDllName = fileInfo.MainDllName,
                    ModuleName = fileInfo.ModuleName,
                    Routing = fileInfo.Routing,
                    MenuKey = fileInfo.MenuKey,
                    ZipPath = fileInfo.ZipPath
                }, PlugInOperate.Add);
            }
            catch (Exception ex)
            {
                Log.Log(LogLevel.Error, ex.Message, ex);
                returnObj["msg"] = "保存失败！请重试！";
                returnObj["re"] = 500;
            }
            return returnObj;
        }

        [WebMethod]
        public HashObject UpLoadSaveData(FileInfo fileInfo)
        {
            var returnObj = new HashObject();
            returnObj["msg"] = "附件上传成功！";
            returnObj["re"] = 0;
            IFormFile fileZip = fileInfo.fileZip;
            if (fileZip == null)
            {
                returnObj["msg"] = "请选择文件！";
                returnObj["re"] = 500;
                return returnObj;
            }
            var rootPath = HttpContextHelper.ContentRootPath;
            // A new GUID per upload gives each zip its own folder, so a failed upload can be
            // removed whole by ClearModuleFile.
            string fileName = Guid.NewGuid().ToString();
            string unpackPath = Path.Combine(rootPath, FilePath, fileName);
            try
            {
                if (!Directory.Exists(unpackPath))
                {
                    Directory.CreateDirectory(unpackPath);
                }
                var savePath = Path.Combine(unpackPath, Path.GetFileName(fileZip.FileName));
                using (FileStream fileStream = new FileStream(savePath, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                {
                    fileZip.OpenReadStream().CopyTo(fileStream);
                    fileStream.Close();
                }
                if (ExcelHelper.UnpackZip(savePath, unpackPath))
                {
                    // The zip is unpacked into the same folder it was saved in, so the bin folder
                    // and config file are expected at the top level of the archive.
                    if (!CheckUnpackZip(unpackPath, returnObj))
                    {
                        ClearModuleFile(unpackPath);
                        return returnObj;
                    }
                    var json = File.ReadAllText(Path.Combine(unpackPath, PlugInManager.PlugInConfigFile));
                    var plugIn = json.ToObject<PlugInConfig>();
                    // An existing plugin folder with the same MainDllName blocks the upload, since
                    // SaveData would copy into that folder.
                    if (Directory.Exists(Path.Combine(HttpContextHelper.ContentRootPath, PlugInManager.PlugInPath, plugIn.MainDllName)))
                    {
                        ClearModuleFile(unpackPath);
                        returnObj["msg"] = $"插件【{plugIn.MainDllName}】已存在，请删除当前版本后再添加！";
                        returnObj["re"] = 500;
                        return returnObj;
                    }
                    foreach (var item in plugIn.ToHashObject(false, true))
                    {
                        returnObj[item.Key] = item.Value;
                    }
                    // The zippath is relative to the content root, e.g.
                    // UploadFiles\\DiyModules\\<guid>\\mod.zip with the default setting. SaveData
                    // checks it with IsUnderUploadPath, and MoveModuleFile takes its directory as
                    // the unpack folder.
                    returnObj["zippath"] = Path.Combine(FilePath, fileName, Path.GetFileName(fileZip.FileName));
                }
                else
                {
                    ClearModuleFile(unpackPath);
                    returnObj["msg"] = "附件解压失败！请重试！";
                    returnObj["re"] = 500;
                }
            }
            catch (Exception ex)
            {
                Log.Log(LogLevel.Error, ex.Message, ex);
                ClearModuleFile(unpackPath);
                returnObj["msg"] = "附件上传失败！请重试！";
                returnObj["re"] = 500;
            }
            return returnObj;
        }
        /// <summary>
        /// Resolves both paths to absolute form, so any .. segments are applied before comparing.
        /// It appends exactly one separator to the upload root so that a sibling folder such as
        /// DiyModules2 does not match the prefix. The comparison ignores case.
        /// </summary>
        private bool IsUnderUploadPath(string zipPath)
        {
            var rootPath = HttpContextHelper.ContentRootPath;
            var uploadRoot = Path.GetFullPath(Path.Combine(rootPath, FilePath)).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(Path.Combine(rootPath, zipPath));
            return fullPath.StartsWith(uploadRoot, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Copies from the unpack folder, which is the directory of zipPath, into PlugInPath\\key.
        /// The sql and sql_rollback folders keep their names, while the contents of bin go directly
        /// into the plugin folder, where SaveData then expects key\\key.dll. The config file copy
        /// does not overwrite, so an existing one throws and SaveData reports failure.
        /// </summary>
        private bool MoveModuleFile(string zipPath, string key)
        {
            if (!string.IsNullOrEmpty(zipPath))
            {
                var rootPath = HttpContextHelper.ContentRootPath;
                var newPath = Path.Combine(rootPath, PlugInManager.PlugInPath, key);
                if (!Directory.Exists(newPath))
                {
                    Directory.CreateDirectory(newPath);
                }
                var path = Path.GetDirectoryName(zipPath);
                var sqlPath = Path.Combine(rootPath, path, "sql");
                if (Directory.Exists(sqlPath))
                {
                    CopyDireToDire(sqlPath, Path.Combine(newPath, "sql"));
                }
                var sqlRollbackPath = Path.Combine(rootPath, path, "sql_rollback");
                if (Directory.Exists(sqlRollbackPath))
                {
                    CopyDireToDire(sqlRollbackPath, Path.Combine(newPath, "sql_rollback"));
                }
                var binPath = Path.Combine(rootPath, path, "bin");
                if (Directory.Exists(binPath))
                {
                    CopyDireToDire(binPath, newPath);
                }
                File.Copy(Path.Combine(rootPath, path, PlugInManager.PlugInConfigFile), Path.Combine(newPath, PlugInManager.PlugInConfigFile));
            }
            return true;
        }

        public void CopyDireToDire(string sourceDir, string destDir)
        {
            DirectoryInfo dir = new DirectoryInfo(sourceDir);
            List<System.IO.FileInfo> files = new List<System.IO.FileInfo>();
            GetFileList(dir, files);
            List<DirectoryInfo> dirs = new List<DirectoryInfo>();
            GetDirList(dir, dirs);
            foreach (var d in dirs)
            {
                string dirFullPath = d.FullName;
                string dirDestPath = dirFullPath.Replace(sourceDir, destDir);
                if (!Directory.Exists(dirDestPath))
                {
                    Directory.CreateDirectory(dirDestPath);
                }
            }
            foreach (var f in files)
            {
                string fileFullPath = f.FullName;
                string fileDestPath = fileFullPath.Replace(sourceDir, destDir);
                File.Copy(fileFullPath, fileDestPath, true);
            }
        }
        private static void GetFileList(DirectoryInfo dir, List<System.IO.FileInfo> fileList)
        {
            fileList.AddRange(dir.GetFiles());
            foreach (System.IO.DirectoryInfo subDir in dir.GetDirectories())
            {
                GetFileList(subDir, fileList);
            }
        }
        /// <summary>
        /// Each level adds its direct subfolders before recursing, so a parent always appears in
        /// the list before its descendants.
        /// </summary>
        private static void GetDirList(DirectoryInfo dir, List<DirectoryInfo> dirList)
        {
            dirList.AddRange(dir.GetDirectories());
            foreach (System.IO.DirectoryInfo subDir in dir.GetDirectories())
            {
                GetDirList(subDir, dirList);
            }
        }
        private void ClearModuleFile(string path)
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }
        /// <summary>
        /// Fills returnObj with the first missing item and returns false; the caller then deletes
        /// the unpack folder.
        /// </summary>
        private bool CheckUnpackZip(string path, HashObject returnObj)
        {
            if (!Directory.Exists(Path.Combine(path, "bin")))
            {
                returnObj["msg"] = "附件解压失败！不存在【bin】目录！";
                returnObj["re"] = 500;
                return false;
            }
            if (!File.Exists(Path.Combine(path, PlugInManager.PlugInConfigFile)))
            {
                returnObj["msg"] = "附件解压失败！不存在【" + PlugInManager.PlugInConfigFile + "】文件！";
                returnObj["re"] = 500;
                return false;
            }
            return true;
        }
    }
}

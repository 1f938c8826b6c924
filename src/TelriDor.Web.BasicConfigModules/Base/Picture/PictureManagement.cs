/*
 * Backs a picture management page. Initialize builds a folder tree (FolderName/FolderID/ParID
 * rooted at 0), a picture data source filtered by folder, state and name, and thumbnail sizes. The
 * Ajax methods list, size, delete and relink pictures through IPictureManager, and they zip images
 * through ExcelExportService. DownPic gathers picture bytes or stored file paths and writes a
 * single file or a zip into Data/Imports under the application root, returning a relative path. A
 * successful delete or relink in folder 1 or 2 triggers UpdateCacheBaseInfo, which finds the
 * matching Bas_PType or Bas_BType ids and refreshes their cache entries.
 */
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.BillHelper;
using TelriDor.Web.Core.Config;
using TelriDor.Web.Core.PictureManager;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Linq.Expressions;
using TelriDor.Web.Config.BaseInfoCache;
using ICSharpCode.SharpZipLib.Zip;

namespace TelriDor.Web.BasicConfigModules.Base.Picture
{
    [Galbenia.Web.Script.NeedLogin]
    public class PictureManagement : ParamsPagerController<PictureManagementPageParams>
    {
        /// <summary>
        /// Set in Initialize, which must therefore run before getFolders.
        /// </summary>
        private IPictureFolderMangaer PicFoldercManager;
        private ILogger Logger { get; set; }
        public override void Initialize()
        {
            base.Initialize();
            PicFoldercManager = IocInstance.Resolve<TelriDor.Web.Core.PictureManager.IPictureFolderMangaer>();
            Context["folderDatasource"] = new Galbenia.Web.Script.DbTreeDataSource(getFolders(), "FolderName", "FolderID", "ParID", 0);
            var dto = new PictureDto();
            dto.FolderID = pageParams.FolderID;
            dto.PicState = pageParams.PicState;
            dto.Name = pageParams.Name;
            var picManager = IocInstance.Resolve<IPictureManager>();
            Context["PicDatasource"] = new TelriDor.Web.Core.PictureManager.PictureManager.PicDatasource(dto);
            // A configured width or height of 0 falls back to 55.
            Context["PicWidth"] = TelriDor.Web.Core.Config.AppConfig.Current.PictureManagementConfig.PicWidth == 0 ? 55 : TelriDor.Web.Core.Config.AppConfig.Current.PictureManagementConfig.PicWidth;
            Context["PicHeight"] = TelriDor.Web.Core.Config.AppConfig.Current.PictureManagementConfig.PicHeight == 0 ? 55 : TelriDor.Web.Core.Config.AppConfig.Current.PictureManagementConfig.PicHeight;
            Context["issaas"] = TelriDor.Web.Config.MasterConfigSettings.IsSaas;
        }

        private DataTable getFolders()
        {
            var data = new DataTable();
            return PicFoldercManager.GetFolder();
        }

        /// <summary>
        /// Sums the SIZE column of the matching pictures, divides by 1024 and rounds to 4 places
        /// away from zero. No rows gives 0. Example: sizes 1024 and 512 give 1536/1024 = 1.5.
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public decimal GetPictursSize(PictureDto dto)
        {
            var data = new DataTable();
            data = IocInstance.Resolve<IPictureManager>().GetPictures(dto);
            if (data == null || data.Rows.Count <= 0) return 0;
            return Math.Round(Convert.ToDecimal(data.Compute("sum(SIZE)/1024", "")), 4, MidpointRounding.AwayFromZero);
        }

        [Galbenia.Web.Ajax.WebMethod]
        public DataTable getPicDatasource(PictureDto dto)
        {
            var data = new DataTable();
            return IocInstance.Resolve<IPictureManager>().GetPictures(dto);
        }

        /// <summary>
        /// Returns the manager's result as is, and the cache is refreshed only on Code "SUCCESS"
        /// for folder 1 or 2. An exception from the refresh propagates to the caller.
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public ResultOutput batchDeletePicture(PictureDto dto)
        {
            var result = new ResultOutput();
            var deleteResult = IocInstance.Resolve<IPictureManager>().BatchDeletePicture(dto);
            if (deleteResult.Code == "SUCCESS")
            {
                if (dto.FolderID == 1 || dto.FolderID == 2)
                {
                    UpdateCacheBaseInfo(dto);
                }
            }
            return deleteResult;
        }

        /// <summary>
        /// pcids is a comma-separated list of picture ids, and the current ticks make the zip name
        /// differ between calls.
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public string DownPic(string pcids)
        {
            string name = "图片文件";
            string fileName, path;
            fileName =name + DateTime.Now.Ticks.ToString() + ".zip";
            path = AppDomain.CurrentDomain.BaseDirectory;
            using (var dbctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var pa = new SqlDbParameters();
                pa.Add("@pcid", pcids);
                // FOR XML PATH('') concatenates one " union all select ..." per picture table
                // listed in Bas_PictureTable for the requested ids. STUFF(...,1,10,'') strips the
                // leading 10 characters, which are exactly " union all", leaving a valid union
                // query in column UserName.
                string usernamesql = @"SELECT  STUFF(( SELECT  ' union all select  PicID,Pic,TableID From ' +TableName FROM Bas_PictureTable where TableId in( select TableId from Bas_Picture p  inner join f_split(@pcid,',')f on p.picid=f.a) FOR XML PATH('')), 1, 10, '') AS UserName";
                var o = dbctx.SelectFirstRow(usernamesql, pa);
                if (o is null)
                    return "";
                // The right join to Bas_Picture keeps every requested picture even when none of
                // the unioned tables holds its bytes. When UserName is null, GetValue falls back
                // to selecting from Dynamic_PictureWithDB.
                var dt = dbctx.Select(string.Format(@"select Pic,FileName,name,FilePath,imgtype  from ({0}) d right join Bas_Picture b 
                    on d.picid=b.picid inner join f_split(@pcid,',')f on b.PicID=f.a", o.GetValue<string>("username", "select  PicID,Pic,TableID From Dynamic_PictureWithDB")), pa);
                if (dt is null || dt.Count == 0)
                    return "";
                // A single picture is returned as a file rather than a zip: its stored file path
                // if that file exists under BaseDirectory, otherwise a copy written from the
                // database bytes.
                if (dt.Count == 1)
                {
                    string fileType = dt[0]["imgtype"].ToString();
                    if (System.IO.File.Exists(Path.Combine(path, Convert.ToString(dt[0]["filepath"]))))
                    {
                        return Convert.ToString(dt[0]["filepath"]);
                    }
                    else if (dt[0]["pic"] != DBNull.Value)
                    {
                        IHashObject item = dt.FirstOrDefault();
                        using (MemoryStream stream = new MemoryStream((byte[])item["pic"]))
                        {

                            // The name is built from the row's name and imgtype, and GetPathName
                            // rejects any name that would resolve outside Data/Imports.
                            string temppath = item["name"].ToString() + "." + fileType;
                            string pathName = GetPathName(temppath);
                            if (System.IO.File.Exists(pathName))
                            {
                                System.IO.File.Delete(pathName);
                            }
                            using (FileStream fs = new FileStream(pathName, FileMode.OpenOrCreate))
                            {
                                stream.CopyTo(fs);
                            }
                        }
                    }
                    return GetPath(dt[0]["name"].ToString() + "." + fileType);
                }
                else
                {
                    // Two or more pictures go into one zip at the highest compression level, 9.
                    using (ZipOutputStream zipStream = new ZipOutputStream(File.Create(GetPathName(fileName))))
                    {
                        zipStream.SetLevel(9);
                        foreach (var item in dt)
                        {
                            var filePath = Convert.ToString(item["filepath"]);
                            ZipEntry temp = new ZipEntry(item["name"].ToString() + "." + item["imgtype"].ToString());
                            temp.DateTime = DateTime.Now;
                            zipStream.PutNextEntry(temp);
                            byte[] img = null;
                            // Entry content is read from the file on disk when no bytes are stored
                            // but a path is, otherwise taken from the stored bytes, and an entry
                            // with neither is written empty.
                            if (item["pic"] == DBNull.Value && !string.IsNullOrWhiteSpace(filePath))
                                img = File.ReadAllBytes(Path.Combine(path, filePath));
                            else
                                img = item["pic"] == DBNull.Value ? new byte[0] : (byte[])item["pic"];
                            zipStream.Write(img, 0, img.Length);
                        }
                        // Finish writes the zip's central directory, and Close also closes the
                        // underlying file stream.
                        zipStream.Finish();
                        zipStream.Close();
                    }

                }
            }
            return GetPath(fileName);
        }
        /// <summary>
        /// Builds the relative web path that matches the physical folder used by GetPathName.
        /// </summary>
        private string GetPath(string extensionName)
        {
            var result = Path.Combine("Data/Imports/", extensionName);
            return result;
        }
        /// <summary>
        /// Maps the application root to a physical path and creates Data/Imports if it is missing.
        /// It then resolves the full file path and throws ArgumentException when that path is
        /// outside the folder; for example, "../x.zip" resolves to the parent directory and is
        /// rejected.
        /// </summary>
        private string GetPathName(string extensionName)
        {
            var path = HttpContext.Current.Server.MapPath(WebUtils.AppRootPath);
            var consumerAccount = SessionManager.GetLoginUserInfo().AccountName;
            path = Path.Combine(path, "Data", "Imports");
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            string basePath = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string filePath = Path.GetFullPath(Path.Combine(path, extensionName));
            if (!filePath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("文件名无效", nameof(extensionName));
            }
            return filePath;
        }
       
        /// <summary>
        /// Same pattern as batchDeletePicture: the manager result is returned unchanged, and only a
        /// success in folder 1 or 2 refreshes the cache.
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public ResultOutput BatchSetPictureRelative(PictureDto dto)
        {
            var result = new ResultOutput();
            var setRelativeResult = IocInstance.Resolve<IPictureManager>().BatchSetPictureRelative(dto);
            var dt = new DataTable();
            if (setRelativeResult.Code == "SUCCESS")
            {
                if (dto.FolderID == 1 || dto.FolderID == 2)
                {
                    UpdateCacheBaseInfo(dto);
                }
            }
            return setRelativeResult;
        }

        /// <summary>
        /// 根据传入ID压缩图片
        /// </summary>
        /// <param name="picids">以逗号分隔的ID</param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public ResultOutput ZipImagesByIds(string picids)
        {
            // Zipping is handed entirely to ExcelExportService.
            var impService = new ExcelExportService();
            return impService.ZipImagesByIds(picids);
        }

        /// <summary>
        /// 压缩图片
        /// </summary>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public ResultOutput ZipImages()
        {
            var impService = new ExcelExportService();
            return impService.ZipImages();
        }

        /// <summary>
        /// 更新缓存基础档案
        /// </summary>
        /// <param name="dto"></param>
        private void UpdateCacheBaseInfo(PictureDto dto)
        {
            // An empty list, or one with only commas, leaves the cache untouched.
            if (string.IsNullOrEmpty(dto.BaseTypeIDS.Replace(",", "")))
                return;
            try
            {
                var dt = new DataTable();
                using (var dbctx = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    string sql = "";
                    if (dto.FolderID == 1)
                    {
                        // LIKE B.A + '%' matches every TypeId that begins with one of the listed
                        // ids.
                        sql = @"SELECT PID FROM Bas_PType A  
                                        INNER JOIN dbo.F_Split(@baseTypeIDS, ',') B ON A.TypeId LIKE B.A + '%'";
                        // When this setting equals "-99999", results are limited to type ids that
                        // begin with a TypeId granted to the current operator in Sys_PType_L with
                        // flag 1.
                        if (UserInfoSetting.PublicManPtyM == "-99999")//有权限的项目档案
                        {
                            sql += @"INNER JOIN Sys_PType_L  L ON A.TypeId LIKE L.TypeId + '%' WHERE L.EID = @OperatorID   AND L.flag = 1 AND A.Deleted=0  ";

                        }
                        else
                        {
                            sql += @" WHERE A.deleted = 0";
                        }
                    }
                    if (dto.FolderID == 2)
                    {
                        sql = @"SELECT BID FROM Bas_BType A  
                                        INNER JOIN dbo.F_Split(@baseTypeIDS, ',') B ON A.TypeId LIKE B.A + '%'";

                        // Same limit for Bas_BType via Sys_BType_L, applied when either of the two
                        // settings equals "-99999".
                        if (UserInfoSetting.PublicManBtyM == "-99999" || UserInfoSetting.PublicManBty2M == "-99999") //有权限的往来单位
                        {
                            sql += @"INNER JOIN Sys_BType_L  L ON A.TypeId LIKE L.TypeId + '%' WHERE L.EID = @OperatorID   AND L.flag = 1 AND A.Deleted=0 ";

                        }
                        else
                        {
                            sql += @" WHERE A.deleted = 0";
                        }

                    }
                    var pa = new SqlDbParameters();
                    pa.Add("@baseTypeIDS", dto.BaseTypeIDS);
                    pa.Add("@OperatorID", SessionManager.EID);
                    // Folder 1 yields a PID column and folder 2 a BID column, and the loop below
                    // reads the matching one.
                    dt = dbctx.QueryDataTable(sql, pa);
                }
                if (dt != null)
                {
                    // Each id is refreshed one by one in the cache, under "bas_ptype" or
                    // "bas_btype".
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        if (dto.FolderID == 1)
                        {
                            BaseInfoCacheSetting.SetCacheBaseInfo("bas_ptype", dt.Rows[i]["PID"].ToString());
                        }
                        if (dto.FolderID == 2)
                        {
                            BaseInfoCacheSetting.SetCacheBaseInfo("bas_btype", dt.Rows[i]["BID"].ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The message is logged and the exception is rethrown to the caller.
                this.Logger.Error(ex.Message);
                throw ex;
            }
        }
    }
}

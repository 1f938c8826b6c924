/*
 * Drives the photo detail report. Initialize works out which print and export actions the user may
 * use, sets the default date range and attaches PhotoDetailReportProvider, which pages through the
 * stored procedure Wlt_Web_GetPhotoDetailReport in report mode. DownLoadImagesZip calls the same
 * procedure in image mode with the same filters. It copies the found image files into a
 * timestamped zip under ~/FxVelraLia/PhotoData and returns its relative URL, which the client
 * later passes to RemoveImagesZip to delete the file. ZipFileDictory and Name build the archive,
 * placing each image in a folder named after its cleaned BFullName.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Core;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.VelraLia.UIPage.Other;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Web;

namespace TelriDor.VelraLia.UIPage.PhotoMain
{
    /// <summary>
    /// 照片类型明细表页面控制器
    /// </summary>
    public class PhotoDetailReport : ReportBaseController<PhotoDetailReportPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            InitS3DB ini = new InitS3DB();
            ini.InitS3DBWeb();

            #region 导出权限
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                //管理员可通过物理导出
                if (UserInfoSetting.IsAdmin)
                {
                    // Administrators get all three flags without any query.
                    Context["AllowPrint"] = true;
                    Context["AllowExport"] = true;
                    Context["AllowExportPhoto"] = true;
                }
                else
                {
                    // For other users, each flag is true when at least one employee whose Typeid
                    // equals the user's type holds the given LimitID in Sys_LoginUserLimit. Print,
                    // export and photo export each check a different LimitID.
                    Context["AllowPrint"] = context.ExecuteSingle<int>(0, $@"SELECT COUNT(*) 
                                                                                FROM Sys_LoginUserLimit WHERE LimitID='50032' AND EID IN (
	                                                                                SELECT EID FROM dbo.Bas_Employee WHERE Typeid=@UserTypeID
                                                                                ) ", new { UserTypeID = UserInfoSetting.UserTypeID }) > 0;
                    Context["AllowExport"] = context.ExecuteSingle<int>(0, $@"SELECT COUNT(*) 
                                                                                FROM Sys_LoginUserLimit WHERE LimitID='50033' AND EID IN (
	                                                                                SELECT EID FROM dbo.Bas_Employee WHERE Typeid=@UserTypeID
                                                                                ) ", new { UserTypeID = UserInfoSetting.UserTypeID }) > 0;
                    Context["AllowExportPhoto"] = context.ExecuteSingle<int>(0, $@"SELECT COUNT(*) 
                                                                                FROM Sys_LoginUserLimit WHERE LimitID='50029' AND EID IN (
	                                                                                SELECT EID FROM dbo.Bas_Employee WHERE Typeid=@UserTypeID
                                                                                ) ", new { UserTypeID = UserInfoSetting.UserTypeID }) > 0;
                }
            }
            #endregion

            // The report opens on the range from MothFirstDay to NowDate, both supplied by
            // UserConfigSetting.
            Context["datebegin"] = UserConfigSetting.MothFirstDay;
            Context["dateend"] = UserConfigSetting.NowDate;
            Context["datasource"] = new PhotoDetailReportProvider(pageParams);
        }

        /// <summary>
        /// 标识id
        /// </summary>
        /// <returns></returns>
        public override TelriDor.Web.Core.Pages.ReportPageInfo GetPageInfo()
        {
            // PageID comes from IdentityID, so both return the same fixed key.
            return new TelriDor.Web.Core.Pages.ReportPageInfo { PageID = IdentityID() };
        }

        public override string IdentityID()
        {
            return "LIMIT_WLT_IMAGETYPE_SEARCH";
        }


        #region 导出照片
        /// <summary>
        /// Pairs an application-relative image path with the BFullName used as its folder inside
        /// the zip.
        /// </summary>
        public class ImageFileUrl
        {
            public string BFullName { get; set; }
            public string ImageFile { get; set; }
        }
        /// <summary>
        /// 下载照片压缩包
        /// </summary>
        [WebMethod]
        public string DownLoadImagesZip(PhotoDetailReportPageParam data)
        {
            WebResResult res = new WebResResult();
            // Starts as failure. Only a zip that exists on disk after writing sets ErrorCode 0.
            res.ErrorCode = 1;
            try
            {
                UtilityClass Utility = new UtilityClass();
                using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    // Filters are built the same way as in PhotoDetailReportProvider.Query, but
                    // with rptType "image" and no first/last range. Comma lists only have their
                    // separators rewritten: EID "E1,E2" becomes E1','E2. An empty EID, BID or
                    // ImageTypeID sends an empty string. The BID and EID lists also produce type
                    // ID lists through UtilityClass.
                    var Param = new
                    {
                        typeid = UserInfoSetting.UserTypeID,
                        qbdate = data.BeginDate,
                        qedate = data.EndDate,
                        qeids = string.IsNullOrEmpty(data.EID) ? "" : data.EID.Replace(",", "','"),
                        qetypeids = string.IsNullOrEmpty(data.EID) ? "" : Utility.GetTypeIDs(ConnectionUtils.GetConnectionString(SessionManager.DataBase), data.EID),
                        qbids = string.IsNullOrEmpty(data.BID) ? "" : Utility.GetIDs(ConnectionUtils.GetConnectionString(SessionManager.DataBase), "Bas_BType", data.BID, "BID"),
                        qbtypeids = string.IsNullOrEmpty(data.BID) ? "" : Utility.GetIDs(ConnectionUtils.GetConnectionString(SessionManager.DataBase), "Bas_BType", data.BID, "typeid"),
                        qimagetypeids = string.IsNullOrEmpty(data.ImageTypeID) ? "" : data.ImageTypeID.Replace(",", "','"),
                        rptType = "image"
                    };
                    // Only the first result table is used in image mode. Each row must carry
                    // ImageFile and BFullName.
                    DataTable dtReport = context.ExecuteProcedureEx("Wlt_Web_GetPhotoDetailReport", Param)[0];
                    if (dtReport.Rows.Count > 0)
                    {
                        // Stored ImageFile values are relative to ~/FxVelraLia/. Rows whose file
                        // no longer exists on disk are dropped.
                        List<ImageFileUrl> ifurllist = dtReport.AsEnumerable()
                            .Select(r => new ImageFileUrl
                            {
                                ImageFile = "~/FxVelraLia/" + r.Field<string>("ImageFile"),
                                BFullName = r.Field<string>("BFullName")
                            })
                            .ToList()
                            .Where(p => File.Exists(HttpContext.Current.Server.MapPath(p.ImageFile)))
                            .ToList();
                        // Every row pointed at a missing file, so no zip is made and the message
                        // reports the full row count of dtReport.
                        if (ifurllist.Count == 0)
                        {
                            res.Data = "抱歉,我们查询到您有" + dtReport.Rows.Count.ToString() + "张图片已被删除";
                            res.ErrorCode = 1;
                        }
                        else
                        {
                            // The archive is named after the current local time in yyyyMMddHHmmss
                            // form.
                            string timestr = DateTime.Now.ToString("yyyyMMddHHmmss");
                            string uimg = HttpContext.Current.Server.MapPath("~/FxVelraLia/PhotoData/" + timestr + ".Zip");
                            ZipOutputStream ZipOutputStream = new ZipOutputStream(File.Create(uimg));
                            // Compression level 6 on SharpZipLib's 0 to 9 scale.
                            ZipOutputStream.SetLevel(6);
                            ZipFileDictory(ifurllist, ZipOutputStream);
                            // Finish writes the zip's central directory and Close releases the
                            // file. Both run before the existence check below.
                            ZipOutputStream.Finish();
                            ZipOutputStream.Close();
                            if (File.Exists(uimg))
                            {
                                string strpath = HttpContext.Current.Server.MapPath("~/FxVelraLia/PhotoData/" + timestr + ".Zip");
                                // Data holds the site-relative URL, not the physical path.
                                // RemoveImagesZip expects this same form.
                                res.Data = "/FxVelraLia/PhotoData/" + timestr + ".Zip";
                                res.ErrorCode = 0;
                            }
                            else
                            {
                                res.Data = "压缩包生成失败,请重试";
                                res.ErrorCode = 1;
                            }
                        }
                        return JsonConvert.SerializeObject(res);
                    }
                    else
                    {
                        // The procedure returned no rows for these filters, so ErrorCode stays 1.
                        res.Data = "在此范围内未能找到任何图片";
                        return JsonConvert.SerializeObject(res);
                    }
                }
            }
            catch (Exception ex)
            {
                res.Error = ex.Message;
                res.Data = "图片导出失败!";
                return JsonConvert.SerializeObject(res);
            }
            finally
            {
                GC.Collect();
            }
        }
        public class RemoveImagesZipModel
        {
            public string Path { get; set; }
        }
        /// <summary>
        /// 删除照片压缩包
        /// </summary>
        [WebMethod]
        public void RemoveImagesZip(RemoveImagesZipModel data)
        {
            try
            {
                if (!string.IsNullOrEmpty(data.Path))
                {
                    // Both the PhotoData folder and the requested path are resolved to absolute
                    // form. The folder gets exactly one trailing separator, so a sibling folder
                    // whose name merely begins with PhotoData does not pass the prefix test.
                    string baseDir = Path.GetFullPath(HttpContext.Current.Server.MapPath("~/FxVelraLia/PhotoData/"))
                        .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                    // data.Path is the URL returned by DownLoadImagesZip, such as
                    // /FxVelraLia/PhotoData/<timestamp>.Zip, mapped here with a leading ~.
                    string fullPath = Path.GetFullPath(HttpContext.Current.Server.MapPath("~" + data.Path));
                    // The file is deleted only when it lies under PhotoData and exists. A null or
                    // empty path, a path outside the folder or any exception does nothing and
                    // reports nothing.
                    if (fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase) && File.Exists(fullPath))
                    {
                        File.Delete(fullPath);
                    }
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Writes each listed file into the open stream s as one entry. The caller must Finish and
        /// Close s afterwards.
        /// </summary>
        public void ZipFileDictory(List<ImageFileUrl> files, ZipOutputStream s)
        {
            ZipEntry entry = null;
            FileStream fs = null;
            Crc32 crc32 = new Crc32();
            try
            {
                foreach (var file in files)
                {
                    fs = global::System.IO.File.OpenRead(HttpContext.Current.Server.MapPath(file.ImageFile));
                    // The whole file is loaded into memory so its CRC and size can be set on the
                    // entry before PutNextEntry.
                    byte[] buffer = new byte[fs.Length];
                    fs.Read(buffer, 0, buffer.Length);
                    // The entry name is folder/file: the cleaned BFullName followed by the image's
                    // file name, so images with the same BFullName share a folder.
                    entry = new ZipEntry(Name(file.BFullName) + "/" + Path.GetFileName(HttpContext.Current.Server.MapPath(file.ImageFile)));
                    entry.DateTime = DateTime.Now;
                    entry.Size = fs.Length;
                    fs.Close();
                    // The shared Crc32 is reset before each file so that one entry's checksum does
                    // not include bytes of the previous file.
                    crc32.Reset();
                    crc32.Update(buffer);
                    entry.Crc = crc32.Value;
                    s.PutNextEntry(entry);
                    s.Write(buffer, 0, buffer.Length);
                }
            }
            finally
            {
                // Closes the last stream if an exception left it open.
                if (fs != null)
                {
                    fs.Close();
                    fs = null;
                }
                if (entry != null)
                {
                    entry = null;
                }
                GC.Collect();
            }
        }

        //过滤文件非法字符
        private string Name(string name)
        {
            // Strips the listed characters and the pair -- from the name. Example: "A&B (East)"
            // becomes "AB East".
            name = name.Replace("'", "");
            name = name.Replace("--", "");
            name = name.Replace(";", "");
            name = name.Replace(",", "");
            name = name.Replace("?", "");
            name = name.Replace("(", "");
            name = name.Replace(")", "");
            name = name.Replace("@", "");
            name = name.Replace("=", "");
            name = name.Replace("+", "");
            name = name.Replace("*", "");
            name = name.Replace("#", "");
            name = name.Replace("%", "");
            name = name.Replace("$", "");
            name = name.Replace("&", "");
            name = name.Replace("<", "");
            name = name.Replace(">", "");
            return name;
        }
        #endregion
    }
    #region 页面参数
    [Serializable]
    public class PhotoDetailReportPageParam : PageBaseParams
    {
        /// <summary>
        /// Dates are passed unchanged as qbdate and qedate. BeginDate has no default, while the
        /// other filters default to empty, and an empty filter is sent to the procedure as an empty
        /// string.
        /// </summary>
        public string BeginDate { get; set; }
        public string EndDate { get; set; } = "";
        public string BID { get; set; } = "";
        public string ImageTypeID { get; set; } = "";
        public string EID { get; set; } = "";
    }

    #endregion

    #region 数据源

    /// <summary>
    /// 照片类型明细表
    /// </summary>
    [Serializable]
    public class PhotoDetailReportProvider : SpDataProviderBase<PhotoDetailReportPageParam>
    {
        public PhotoDetailReportProvider(PhotoDetailReportPageParam pageParams) : base(ConnectionUtils.GetSessionConnectionString, pageParams)
        {
            
        }

        public override void SetQueryParams(PhotoDetailReportPageParam pageParams)
        {
            // Copies every filter into queryParams, which Query reads on each page request.
            queryParams.BeginDate = pageParams.BeginDate;
            queryParams.EndDate = pageParams.EndDate;
            queryParams.BID = pageParams.BID;
            queryParams.ImageTypeID = pageParams.ImageTypeID;
            queryParams.EID = pageParams.EID;
        }

        protected override DataTable Query(int first, int count)
        {
            try
            {
                // A count of 0 is raised to 1 so the requested range is never empty.
                if (count == 0)
                {
                    count = 1;
                }
                UtilityClass Utility = new UtilityClass();
                using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    // Paging is 1-based and inclusive: first=20 and count=10 ask the procedure for
                    // rows 21 to 30.
                    var Param = new
                    {
                        typeid = UserInfoSetting.UserTypeID,
                        qbdate = queryParams.BeginDate,
                        qedate = queryParams.EndDate,
                        qeids = string.IsNullOrEmpty(queryParams.EID) ? "" : queryParams.EID.Replace(",", "','"),
                        qetypeids = string.IsNullOrEmpty(queryParams.EID) ? "" : Utility.GetTypeIDs(ConnectionUtils.GetConnectionString(SessionManager.DataBase), queryParams.EID),
                        qbids = string.IsNullOrEmpty(queryParams.BID) ? "" : Utility.GetIDs(ConnectionUtils.GetConnectionString(SessionManager.DataBase), "Bas_BType", queryParams.BID, "BID"),
                        qbtypeids = string.IsNullOrEmpty(queryParams.BID) ? "" : Utility.GetIDs(ConnectionUtils.GetConnectionString(SessionManager.DataBase), "Bas_BType", queryParams.BID, "typeid"),
                        qimagetypeids = string.IsNullOrEmpty(queryParams.ImageTypeID) ? "" : queryParams.ImageTypeID.Replace(",", "','"),
                        rptType = "report",
                        first = first + 1,
                        last = first + count
                    };
                    DataTable[] dts = context.ExecuteProcedureEx("Wlt_Web_GetPhotoDetailReport", Param);

                    // Cleared first, so an unexpected result shape does not leave the previous
                    // page's image count in place.
                    sumData.Clear();
                    // Report mode must return three tables: total row count, total image count,
                    // then the rows of the requested page. Any other shape gives zero items and an
                    // empty table.
                    if (dts.Length == 3)
                    {
                        SetItemCount(dts[0].Rows[0][0].GetValue<int>());
                        sumData.Add("imagecount", dts[1].Rows[0][0].GetValue<int>());
                        return dts[2];
                    }
                    else
                    {
                        SetItemCount(0);
                        return new DataTable();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            // Without a stored count, the summary shows 0 images.
            if (sumData.Count > 0)
            {
                items.Add("imagecount", sumData["imagecount"]);
            }
            else
            {
                items.Add("imagecount", 0);
            }
        }
        protected override IHashObject DoSum(out int itemCount)
        {
            // The item count comes from the intRowCount entry of rowCount. The sums returned are
            // the sumData filled by the last Query.
            itemCount = rowCount.GetValue<int>("intRowCount", 0);
            return sumData;
        }
    }
    #endregion
}

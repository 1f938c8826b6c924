/*
 * Stores uploaded pictures as files in a per-database folder on the web server and records them in
 * the tenant's image database. Execute maps the DTOs to entities, keeps what ValidateName returns,
 * writes each file, then saves the rows and returns the new PicIDs. All database work runs in one
 * transaction, committed at the end or rolled back on an exception. The result message reports
 * success, name clashes and partial write failures.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using Galbenia.AutoMappers;
using AutoMapper;
using System.Linq;
using JalviTec.ORM;
using System.Text;
using System.Web;
using Galbenia.Configuration;

namespace TelriDor.Web.Core.PictureManager
{
    /// <summary>
    /// Registered under the name PicToServerFile.
    /// </summary>
    [IocServiceNamed("PicToServerFile")]
    public class PicUploadWithFolderAppService : IPicUpLoad, ITransientDependency
    {
        private readonly IUserIdentifier userIdentifier;
        private readonly IDbContextFactory dbfactory;
        private readonly IIocManager iocManager;
        private readonly ILogger Logger;
        private readonly ICreateMapper mapper;

        /// <summary>
        /// The root folder comes from the UploadFilePath app setting and defaults to UploadFiles\
        /// under the application's physical path. Because the field is static, it is read once,
        /// when the type is first used, from the HttpContext current at that moment.
        /// </summary>
        internal static string FilePath = AppSettings.GetString("UploadFilePath", HttpContext.Current.Request.PhysicalApplicationPath + "UploadFiles\\");

        public PicUploadWithFolderAppService(IIocManager ioc, IUserIdentifier userIdentifier, IDbContextFactory factory, ILogger logger, ICreateMapper mapper)
        {
            this.userIdentifier = userIdentifier;
            dbfactory = factory;
            iocManager = ioc;
            Logger = logger;
            this.mapper = mapper;
        }

        public ResultOutput<PictureResultSet> Execute(List<PictureDto> dtos)
        {

            var result = new ResultOutput<PictureResultSet>
            {
                ResultData = new PictureResultSet { PicIDs = new List<long>() }
            };


            // Builds a PictureDto-to-PictureEntity mapper on each call through AutoMapper's
            // MapperConfiguration.
            var mapper = new MapperConfiguration(cfg =>
            {
                cfg.CreateMap<PictureDto, PictureEntity>();
            }).CreateMapper();
            var picEntitys = mapper.Map<List<PictureEntity>>(dtos);


            // The Images component connection for the tenant; the file writes happen outside the
            // transaction, while the rows are saved inside it.
            using (var conn = dbfactory.CreateModuleConn_BasicComponents(this.userIdentifier.TenantId, TelriDor.DbConnection.ComponentInBasicComponents.Images))
            {
                try
                {
                    conn.BeginTransaction();


                    var validation = new PictureValidationService(conn);
                    var resultMag = string.Empty;
                    picEntitys = validation.ValidateName(picEntitys, out resultMag);



                    if (!string.IsNullOrEmpty(resultMag))
                    {
                        result.ResultData.ErrorPics = resultMag;
                    }

                    var sbMsg = new StringBuilder();
                    var isError = false;


                    if (picEntitys.Count > 0)
                    {
                        var msg = string.Empty;
                        picEntitys = UploadFile(picEntitys, result.ResultData.ErrorPics, out msg);
                        // msg here gathers every failed write. A partial failure logs and sets
                        // isError; if no file was written, the call returns an error result before
                        // saving.
                        if (!string.IsNullOrEmpty(msg) && picEntitys.Count > 0)
                        {
                            Logger.Error("上传图片：程序根目录下上传图片异常信息：" + msg);
                            isError = true;
                        }
                        else if (picEntitys.Count == 0)
                        {
                            Logger.Error("上传图片：程序根目录下上传图片异常信息：" + msg);
                            result.Error("上传图片至程序根目录下出错！");
                            return result;
                        }

                        var pDomain = new PictureDomainService(conn);
                        var new_picEntitys = pDomain.Save(picEntitys).ResultData;
                        for (int i = 0; i < picEntitys.Count; i++)
                        {
                            // Saved entities are matched back by FolderID and Name to copy each
                            // new PicID. If no saved entity matches, ids[0] throws and rolls the
                            // transaction back.
                            var ids = new_picEntitys.Where(item => item.FolderID == picEntitys[i].FolderID && item.Name == picEntitys[i].Name).Select(g => g.PicID).ToList();
                            picEntitys[i].PicID = ids[0];
                        }

                        picEntitys.ForEach(item =>
                        {
                            result.ResultData.PicIDs.Add(item.PicID);
                        });

                        sbMsg.Append("上传图片成功！");
                    }
                    else
                    {
                        sbMsg.Append("上传图片失败！");
                    }


                    // A non-empty ErrorPics adds the duplicate-name notice, and isError adds the
                    // partial-write line beneath it.
                    if (result.ResultData.ErrorPics != null && !string.IsNullOrEmpty(result.ResultData.ErrorPics.ToString()))
                    {
                        sbMsg.Append("\r\n");
                        sbMsg.Append("注意：有相同文件名称的图片，请修改文件名称后上传！");

                        if (isError)
                        {
                            sbMsg.Append("\r\n");
                            sbMsg.Append("或者部分图片上传至程序根目录下出错！");
                        }
                    }
                    result.Success(sbMsg.ToString());

                    conn.Commit();
                }
                catch (Exception ex)
                {
                    conn.Rollback();

                    var errID = Logger.Error(ex);
                    result.Error(("上传图片失败！错误ID：" + errID));
                }
            }

            return result;
        }

        /// <summary>
        /// 系统文件夹存储图片
        /// </summary>
        List<PictureEntity> UploadFile(List<PictureEntity> entity, string resultMsg, out string msg)
        {
            #region 创建数据库文件夹
            // Files go into a subfolder named after SessionManager.DataBase, which is created on
            // first use.
            var dataPath = Path.Combine(FilePath, SessionManager.DataBase);
            if (!Directory.Exists(dataPath))
            {
                Directory.CreateDirectory(dataPath);
            }
            #endregion

            msg = string.Empty;
            var Errormsg = new StringBuilder();
            var list = new List<PictureEntity>();
            // Each picture has its own try block, so a failure only skips that picture and appends
            // a new line of "name：error" to msg.
            for (int i = 0; i < entity.Count; i++)
            {
                try
                {
                    entity[i].FileName = entity[i].FileName.Split(new char[] { '_' })[0] + "_" + Guid.NewGuid().ToString().Replace("-", "_") + "." + entity[i].ImgType;
                    entity[i].FilePath = string.Join("/", "UploadFiles", SessionManager.DataBase, entity[i].FileName);
                    var path = Path.Combine(FilePath, SessionManager.DataBase, entity[i].FileName);
                    // The resolved path must sit directly in the database folder. A name whose
                    // prefix resolves elsewhere, for example through ..\ or extra separators,
                    // throws and is counted as a failed picture.
                    if (!IsDirectlyInFolder(dataPath, path))
                    {
                        throw new ArgumentException("文件名称无效：" + entity[i].FileName);
                    }

                    // Stream.CopyTo copies the picture from the stream's current position into the
                    // file.
                    using (FileStream fs = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                    {
                        entity[i].Pic.CopyTo(fs);
                        fs.Close();
                    }

                    list.Add(entity[i]);
                }
                catch (Exception ex)
                {
                    msg = msg + "\r\n" + entity[i].Name + "：" + ex.Message;
                }

            }
            return list;
        }

        /// <summary>
        /// Compares the full parent directory of path with the full folder, with trailing
        /// separators trimmed and case ignored. For example, folder D:\Up\db and path
        /// D:\Up\db\a.png match, while D:\Up\db\sub\a.png and D:\Up\a.png do not.
        /// </summary>
        private static bool IsDirectlyInFolder(string folder, string path)
        {
            var fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            var parent = Path.GetDirectoryName(Path.GetFullPath(path));
            return string.Equals(fullFolder, parent, StringComparison.OrdinalIgnoreCase);
        }
    }
}

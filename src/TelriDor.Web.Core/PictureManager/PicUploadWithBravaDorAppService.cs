/*
 * Uploads pictures through BravaDorManager and records them in the tenant's image database.
 * Execute gets a token, maps the DTOs to entities, keeps what ValidateName returns, uploads each
 * file, fetches preview URLs, then saves what is left and collects the new PicIDs. All database
 * work runs in one transaction, committed at the end or rolled back on an exception. Each stage
 * can shrink the list; names dropped along the way are added to ErrorPics through AppendDropped.
 */
using System;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using Galbenia.AutoMappers;
using System.Collections.Generic;
using Galbenia.Configuration;
using Mibenia.Ralvoria.SDK.Nfx40;
using Mibenia.Ralvoria.SDK.Nfx40.Model;
using System.Linq;
using JalviTec.ORM;
using System.Text;

namespace TelriDor.Web.Core.PictureManager
{
    /// <summary>
    /// Registered under the name PicToBravaDor.
    /// </summary>
    [IocServiceNamed("PicToBravaDor")]
    public class PicUploadWithBravaDorAppService : IPicUpLoad, ITransientDependency
    {
        private readonly IUserIdentifier _userIdentifier;
        private readonly IDbContextFactory _dbfactory;
        private readonly IIocManager _iocManager;
        private readonly IPictureManagerConfiguration _config;
        private ILogger Logger { get; set; }
        private ICreateMapper mapper;
        public PicUploadWithBravaDorAppService(IIocManager iocManager, IPictureManagerConfiguration config, IUserIdentifier userIdentifier, IDbContextFactory dbfactory, ICreateMapper mapper)
        {
            _iocManager = iocManager;
            _userIdentifier = userIdentifier;
            _dbfactory = dbfactory;
            _config = config;
            Logger = NullLogger.Instance;
            this.mapper = mapper;
        }
        public ResultOutput<PictureResultSet> Execute(List<PictureDto> dtos)
        {
            // A missing picture configuration throws a FatalException rather than producing an
            // error result.
            if (_config == null)
            {
                throw new FatalException(string.Format("参数{0}错误。", "_config"));
            }
            var result = new ResultOutput<PictureResultSet>
            {
                ResultData = new PictureResultSet { PicIDs = new List<long>() }
            };

            var msg = string.Empty;

            var ralvoriaClient = new BravaDorManager();
            // A non-empty msg from GetToken ends the call with an error result before any database
            // connection is opened.
            var token = ralvoriaClient.GetToken(_config.BravaDor(), out msg);
            if (!string.IsNullOrEmpty(msg))
            {
                Logger.Error("上传图片：示例云账户验证异常信息：" + msg);
                result.Error(("示例云验证账户出错！"));
                return result;
            }

            // Targets the Images component of the tenant's basic-components module. Everything
            // after BeginTransaction is committed together or rolled back in the catch.
            using (var conn = _dbfactory.CreateModuleConn_BasicComponents(this._userIdentifier.TenantId, ComponentInBasicComponents.Images))
            {
                try
                {
                    conn.BeginTransaction();

                    var picEntitys = mapper.Map<List<PictureEntity>>(dtos);

                    var validation = new PictureValidationService(conn);
                    var resultMag = string.Empty;
                    // ValidateName returns the list to continue with plus an out message; a
                    // non-empty message becomes the starting ErrorPics text.
                    picEntitys = validation.ValidateName(picEntitys, out resultMag);

                    if (!string.IsNullOrEmpty(resultMag))
                    {
                        result.ResultData.ErrorPics = resultMag;
                    }

                    var sbMsg = new StringBuilder();
                    var isError = false;

                    if (picEntitys.Count > 0)
                    {
                        msg = string.Empty;
                        // The pre-upload list is kept so AppendDropped can compare it, using
                        // List.Contains, with the returned list and name the pictures that did not
                        // come back.
                        var uploadInput = picEntitys;
                        picEntitys = UploadFile(ralvoriaClient, token, picEntitys, result.ResultData.ErrorPics, out msg);
                        result.ResultData.ErrorPics = AppendDropped(result.ResultData.ErrorPics, uploadInput, picEntitys);
                        // Some pictures left plus a message sets isError and carries on. An empty
                        // list logs and returns an error result before Save runs. A message-free
                        // non-empty list carries on silently.
                        if (!string.IsNullOrEmpty(msg) && picEntitys.Count > 0)
                        {
                            Logger.Error("上传图片：示例云上传图片异常信息：" + msg);
                            isError = true;
                        }
                        else if (picEntitys.Count == 0)
                        {
                            Logger.Error("上传图片：示例云上传图片异常信息：" + msg);
                            result.Error("上传图片至云盘出错！");
                            return result;
                        }

                        msg = string.Empty;
                        var previewInput = picEntitys;
                        // PreviewUrl keeps only pictures that received a URL. A partial loss sets
                        // isError, and a total loss returns an error result before anything is
                        // saved.
                        picEntitys = PreviewUrl(ralvoriaClient, token, picEntitys, result.ResultData.ErrorPics, out msg);
                        result.ResultData.ErrorPics = AppendDropped(result.ResultData.ErrorPics, previewInput, picEntitys);
                        if (!string.IsNullOrEmpty(msg) && picEntitys.Count > 0)
                        {
                            Logger.Error("上传图片：示例云获取URL异常信息：" + msg);
                            isError = true;
                        }
                        else if (picEntitys.Count == 0)
                        {
                            Logger.Error("上传图片：示例云获取URL异常信息：" + msg);
                            result.Error("获取云盘图片URL出错！");
                            return result;
                        }



                        var pDomain = new PictureDomainService(conn);
                        var new_picEntitys = pDomain.Save(picEntitys).ResultData;
                        for (int i = 0; i < picEntitys.Count; i++)
                        {
                            // Saved entities are matched back by FolderID and Name to copy each
                            // new PicID. If no saved entity matches, ids[0] throws, and the catch
                            // rolls the transaction back.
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

                    // A non-empty ErrorPics adds the duplicate-name notice; isError adds the
                    // partial-upload line only beneath that notice.
                    if (result.ResultData.ErrorPics != null && !string.IsNullOrEmpty(result.ResultData.ErrorPics.ToString()))
                    {
                        sbMsg.Append("\r\n");
                        sbMsg.Append("注意：有相同文件名称的图片，请修改文件名称后上传！");

                        if (isError)
                        {
                            sbMsg.Append("\r\n");
                            sbMsg.Append("或者部分图片上传至云盘出错！");
                        }
                    }
                    result.Success(sbMsg.ToString());

                    // Commit is reached only at the end of the success path. Any exception before
                    // it rolls back and returns an error carrying the id that Logger.Error
                    // returns.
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
        /// 上传图片至示例云
        /// </summary>
        List<PictureEntity> UploadFile(BravaDorManager ralvoriaClient, string token, List<PictureEntity> entity, string resultMsg, out string msg)
        {
            msg = string.Empty;
            var fileID = string.Empty;
            var msgSB = new StringBuilder();

            var pic_list = new List<PictureEntity>();
            for (int i = 0; i < entity.Count; i++)
            {
                // msg is overwritten by each client call, so after the loop it reflects only the
                // last picture: it stays empty if that picture uploaded.
                fileID = ralvoriaClient.UploadFile(token, entity[i].FileName, entity[i].Pic, out msg);
                if (!string.IsNullOrEmpty(msg))
                {
                    msg += msg + "\r\n";
                    // Names of failed uploads are gathered as name.ImgType, one per line.
                    msgSB.Append(entity[i].Name + "." + entity[i].ImgType);
                    msgSB.Append("\r\n");
                }
                else
                {
                    // Renames the file to prefix_fileID_guid.ext, where prefix is the part before
                    // the first underscore. For example, "cat_01.png" with file id F1 and type png
                    // becomes "cat_F1_<guid with underscores>.png". PreviewUrl later reads the
                    // file id back from this second underscore-separated slot.
                    entity[i].FileName = entity[i].FileName.Split(new char[] { '_' })[0] + "_" + fileID + "_" + Guid.NewGuid().ToString().Replace("-", "_") + "." + entity[i].ImgType;
                    pic_list.Add(entity[i]);
                }
            }

            if (pic_list.Count > 0)
            {
                // resultMsg is a by-value string; Execute adds the dropped pictures' names to ErrorPics itself.
                resultMsg = resultMsg + "\r\n" + msgSB.ToString();
            }

            return pic_list;
        }

        /// <summary>
        /// 获取图片URL
        /// </summary>
        List<PictureEntity> PreviewUrl(BravaDorManager ralvoriaClient, string token, List<PictureEntity> entity, string resultMsg, out string msg)
        {
            msg = string.Empty;

            var msgSB = new StringBuilder();
            var list = new List<CloudFileEntity>();
            var returnList = new List<GfxFileUrlResqParam>();
            var pic_list = new List<PictureEntity>();
            for (int i = 0; i < entity.Count; i++)
            {
                // The cloud file id is the second underscore-separated part of the name UploadFile
                // set, so "cat_F1_<guid>.png" yields F1.
                list.Add(new CloudFileEntity { FileId = entity[i].FileName.Split(new char[] { '_' })[1], Name = entity[i].Name });
            }

            if (list.Count > 0)
            {
                // One PreviewUrl call covers all ids. A non-empty msg from it drops every picture
                // by returning an empty list.
                returnList = ralvoriaClient.PreviewUrl(token, list.Select(i => i.FileId).ToList(), out msg);

                if (!string.IsNullOrEmpty(msg))
                {
                    return new List<PictureEntity>();
                }

                entity.ForEach(item =>
                {
                    // Each picture takes the URL of the entry with its file id and no per-file
                    // Msg. Pictures without such an entry keep a null FilePath and are filtered
                    // out next.
                    item.FilePath = returnList.Where(i => i.FileId == item.FileName.Split(new char[] { '_' })[1] && string.IsNullOrEmpty(i.Msg)).Select(i => i.Url).FirstOrDefault();
                });

                pic_list = entity.Where(i => !string.IsNullOrEmpty(i.FilePath)).Select(i => i).ToList();

                // Per-file errors are appended to msg line by line, so Execute sees a non-empty
                // msg even when only some files failed.
                for (int i = 0; i < returnList.Count; i++)
                {
                    if (!string.IsNullOrEmpty(returnList[i].Msg))
                    {
                        var obj = entity.Where(item => item.FileName.Split(new char[] { '_' })[1] == returnList[i].FileId).Select(item => item).FirstOrDefault();
                        msgSB.Append(obj.Name + "." + obj.ImgType);
                        msgSB.Append("\r\n");

                        msg = msg + returnList[i].Msg + "\r\n";
                    }
                }
            }

            if (pic_list.Count > 0 && !string.IsNullOrEmpty(msgSB.ToString()))
            {
                resultMsg = resultMsg + "\r\n" + msgSB.ToString();
            }



            return pic_list;
        }

        /// <summary>
        /// Lists every picture from before that List.Contains no longer finds in after, as
        /// name.ImgType, and appends them to errorPics on new lines. If nothing was dropped,
        /// errorPics is returned unchanged. For example, before {a.png, b.jpg} and after {a.png}
        /// adds a new line reading b.jpg.
        /// </summary>
        private static string AppendDropped(string errorPics, List<PictureEntity> before, List<PictureEntity> after)
        {
            var dropped = before.Where(p => !after.Contains(p)).Select(p => p.Name + "." + p.ImgType).ToList();
            return dropped.Count == 0 ? errorPics : errorPics + "\r\n" + string.Join("\r\n", dropped);
        }
    }

    /// <summary>
    /// Pairs a cloud file id with the picture name for the preview request.
    /// </summary>
    public class CloudFileEntity
    {
        public string FileId { get; set; }
        public string Name { get; set; }
    }
}

/*
 * Serves a page that lists, uploads, deletes and downloads file attachments for a business record,
 * keeping each file's bytes in the attachment table. Initialize either streams one attachment when
 * the query string asks for a download, or reads the business type and ID from the page
 * parameters, fills Context with the grid rows and then sets the upload and delete flags. BindData
 * must run before PermissionProcessing, because BindData resets both flags to false. Files
 * uploaded before the record has an ID are saved as not valid and are shown only to their
 * uploader.
 */
using System;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Ac.Business.Core.Extension;
using Ac.Model;
using Ac.Model.Enum;
using Ac.Model.Enum.Report;
using Ac.Model.System;
using Ac.Web.Core;
using Ac.Web.Core.Selecter;
using Galbenia.Web.Extensions;
using System.IO;
using Ac.Model.Report;
using Ac.Web.Core.Service;
using Galbenia;
using Ac.Core;
using SqlSugar;

namespace Ac.Web.Ui.Pages.Sys
{
    public class FileUpload : Page
    {
        /// <summary>业务类型</summary>
        private FileBusinessType BusinessType;
        /// <summary>业务ID</summary>
        private long BusinessId;
        public override void Initialize()
        {
            base.Initialize();//初始化页面及页面参数

            // A download request stops here, so no page parameters are read and no grid data is
            // bound.
            if (Request.QueryString["type"] == "download")
            {
                long id = 0;
                // A missing or non-numeric id sends no file.
                if (long.TryParse(Request.QueryString["id"], out id))
                {
                    Download(id);
                }
                return;
            }

            // Both values default to 0 when absent, which selects the not-yet-linked listing
            // below.
            BusinessType = (FileBusinessType)pageParams.GetValue<int>("BusinessType", 0);
            BusinessId = pageParams.GetValue<long>("BusinessId", 0L);

            BindData();
            
            PermissionProcessing();
        }

        /// <summary>
        /// 绑定数据
        /// </summary>
        private void BindData()
        {
            Context["BusinessType"] = (int)BusinessType;//业务类型
            Context["BusinessId"] = BusinessId;//业务ID
            Context["CanDelete"] = false;
            Context["CanUpload"] = false;

            // With no record ID, only this user's attachments of this type that are still not
            // valid are listed. With an ID, every attachment with that BusinessId is listed,
            // whatever its type.
            var fileList = DbManger.Queryable<Ac_Sys_Attachment_Db>().WhereIF(BusinessId <= 0, 
                                   p => p.IsValid == false && p.BusinessType == (int)BusinessType && p.UploadId == LoginUserInfo.UserID)
                                   .WhereIF(BusinessId > 0,
                                   p=>p.BusinessId == BusinessId)
                                   .ToList().MappingList<Ac_Sys_Attachment_Dto>();

            // An empty list is still stored so the grid has a data source.
            if (fileList.Count == 0)
            {
                Context["GridDataSource"] = fileList;
                return;
            }

            fileList.ForEach(x =>
            {
                x.FileSize = GetFileSize(x.Size);
            });

            // Fills UploadFullName on each row from its UploadId.
            fileList.SetFullName(p => p.UploadId, p => p.UploadFullName, BasType.Etype);

            Context["GridDataSource"] = fileList;
        }

        /// <summary>
        /// 做不同权限的一些处理
        /// </summary>
        private void PermissionProcessing()
        {
            //如果有相应的权限就有上传和删除的功能，否则不能

            bool canOp = false;//设置是不是可以操作的，主要是可以上传和删除
            if (BusinessType == FileBusinessType.Voucher)
            {
                // An existing record (ID > 0) needs update permission and a new one needs add
                // permission. Types other than Voucher keep both flags false.
                canOp = BusinessId > 0 ? UserPermission.Limit_Voucher_Update : UserPermission.Limit_Voucher_Add;
                Context["CanDelete"] = canOp;//是否能删除
                Context["CanUpload"] = canOp;//是否能上传
                return;
            }
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        public void Download(long id)
        {
            Ac_Sys_Attachment_Db model = DbManger.GetModelById<Ac_Sys_Attachment_Db>(id);
            if (model == null)
            {
                return;
            }
            // 与列表一致：未关联单据的附件只给上传者本人；凭证的附件要有打开凭证的权限
            if (model.UploadId != LoginUserInfo.UserID && (model.BusinessId <= 0 || (model.BusinessType == (int)FileBusinessType.Voucher
                && !UserPermission.Limit_VoucherFind && !UserPermission.Limit_Voucher_Add && !UserPermission.Limit_Voucher_Update)))
            {
                this.RedirectToNoPermissionPage();
                return;
            }
            HttpContext.Current.Response.ClearHeaders();
            HttpContext.Current.Response.ClearContent();
            HttpContext.Current.Response.Buffer = false;
            HttpContext.Current.Response.Charset = "UTF-8";
            HttpContext.Current.Response.ContentEncoding = Encoding.UTF8;
            HttpContext.Current.Response.ContentType = "application/octet-stream";
            // The name is URL-encoded as UTF-8 so non-ASCII file names survive in the header.
            HttpContext.Current.Response.AppendHeader("Content-Disposition", "attachment;filename=" + HttpUtility.UrlEncode(model.Name, Encoding.UTF8));//转换为utf-8编码，达到中文支持的目的
            HttpContext.Current.Response.AddHeader("Content-Length", model.FileData.Length.ToString());
            HttpContext.Current.Response.OutputStream.Write(model.FileData, 0, model.FileData.Length);
            HttpContext.Current.Response.Flush();
            // Ends the response so no page markup follows the file bytes.
            HttpContext.Current.Response.End();
        }

        /// <summary>
        /// 删除附件
        /// </summary>
        [WebMethod]
        public ObjResult<bool> Delete(AcFileInfo par)
        {
            if (par.Id <= 0)
            {
                return ObjResult<bool>.Error("附件不存在！");
            }
            // 与页面的删除按钮一致：凭证的附件，已关联凭证的要有修改权限，未关联的要有新增权限
            Ac_Sys_Attachment_Db model = DbManger.GetModelById<Ac_Sys_Attachment_Db>(par.Id);
            // Only voucher attachments can be deleted here, and only with the same add-or-update
            // rule as the page flags. Any other type is refused.
            if (model != null && (model.BusinessType != (int)FileBusinessType.Voucher || !(model.BusinessId > 0 ? UserPermission.Limit_Voucher_Update : UserPermission.Limit_Voucher_Add)))
            {
                return this.NoPermissionResult<bool>();
            }
            // Returns true only when at least one row was removed.
            return new ObjResult<bool>(DbManger.Deleteable<Ac_Sys_Attachment_Db>(par.Id) > 0);
        }

        /// <summary>
        /// 保存文件
        /// </summary>
        [WebMethod]
        public ObjResult<Ac_Sys_Attachment_Dto> SaveFile(AcFileInfo par)
        {
                if (par.File.ContentLength == 0)
                {
                    return ObjResult<Ac_Sys_Attachment_Dto>.Error("上传的文件不存在或没有内容！");
                }
                // The limit is 15 × 1024 × 1024 = 15,728,640 bytes, and a file of exactly that
                // size is accepted.
                if (par.File.ContentLength > 15 * 1024 * 1024)
                {
                    return ObjResult<Ac_Sys_Attachment_Dto>.Error("上传的文件大小限制为15M！");
                }

                return DbSave(par);
        }

        /// <summary>
        /// 文件保存到数据库
        /// </summary>
        private ObjResult<Ac_Sys_Attachment_Dto> DbSave(AcFileInfo par)
        {
            // The record is marked valid only when it is saved with a business ID. Otherwise it
            // stays pending and is listed only for its uploader.
            LoginUserModel loginUser = LoginUserInfo.GetUserInfo();
            //保存到数据表
            Ac_Sys_Attachment_Db model = new Ac_Sys_Attachment_Db()
            {
                Id = IdTools.NextId(),
                Name = Path.GetFileName(par.File.FileName),
                Size = par.File.ContentLength,
                UploadDate = DateTime.Now,
                BusinessType = par.BusinessType,
                BusinessId = par.BusinessId,
                IsValid = par.BusinessId > 0 ? true : false,
                UploadId = loginUser.UserID,
                Comment = par.Comment ?? string.Empty
            };

            model.FileData = new byte[par.File.InputStream.Length];
            par.File.InputStream.Read(model.FileData, 0, (int)par.File.InputStream.Length);
            par.File.InputStream.Close();
            par.File.InputStream.Flush();

            if (DbManger.Insertable(model) > 0)
            {
                ObjResult<Ac_Sys_Attachment_Dto> result = new ObjResult<Ac_Sys_Attachment_Dto>();
                // The returned DTO carries the uploader name and formatted size, so the caller can
                // show the new row without reloading the list.
                result.data = model.Mapping<Ac_Sys_Attachment_Dto>();
                result.data.UploadFullName = loginUser.FullName;
                result.data.FileSize = GetFileSize(result.data.Size);

                return result;
            }
            return ObjResult<Ac_Sys_Attachment_Dto>.Error("文件保存失败！");
        }

        /// <summary>
        /// 转换文件大小
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        private string GetFileSize(int size)
        {
            double num = 1024.00; 

            // The thresholds are checked from largest to smallest, with bytes tested before
            // kilobytes. Uploads here stay below the G branch, because they are capped at 15M.
            if (size >= Math.Pow(num, 3))
            {
                return (size / Math.Pow(num, 3)).ToString("f2") + "G"; 
            }
            else if (size >= Math.Pow(num, 2))
            {
                // For example, 2,621,440 / 1,048,576 = 2.5, which gives "2.5M".
                return Math.Round(size / Math.Pow(num, 2), 1) + "M"; 
            }
            else if (size < num)
            {
                // For example, 1000 gives "1000B".
                return size + "B"; 
            }
            else
            {
                string tmpSize = (size / num).ToString();
                int dotIndex = tmpSize.IndexOf(".");
                // Decimals are cut to two places, not rounded. For example, 1300 / 1024 =
                // 1.26953125 gives "1.26KB", while 1536 gives "1.5KB" unchanged.
                if (dotIndex >= 0 && dotIndex + 3 < tmpSize.Length)
                {
                    return tmpSize.Substring(0, dotIndex + 3) + "KB";
                }
                else
                {
                    return tmpSize + "KB";
                }
            }
        }
    }
}

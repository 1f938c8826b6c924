/*
 * Reads and updates the product information kept in SysProductConfig.Current. It also manages the
 * two logo image files stored under UploadFiles\ProductLogo in the application directory. Text
 * fields are mapped with AutoMapper between the DTOs and SysProductConfig and written with
 * WriteData. Logo actions change the file on disk first and then record the new relative path on
 * the current config. Every action except GetData catches its exceptions and reports them as an
 * ERROR code with the exception message.
 */
using System;
using System.IO;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using AutoMapper;
using TelriDor.Web.Config;
using TelriDor.Web.OpManage.SystemRelated.EditProductInfo.Dto;
using System.Web;

namespace TelriDor.Web.OpManage.SystemRelated.EditProductInfo.Service
{
    public  class SysProductInfoService : ITransientDependency
    {

        /// <summary>
        /// Upload limit in megabytes. FileSizeError multiplies it by 1024*1024, so 4 allows up to
        /// 4,194,304 bytes.
        /// </summary>
        private static int fileuplimit = 4; //文件大小限制

        /// <summary>
        /// Relative folder for logos. It is combined with the base directory when saving files,
        /// while the relative form is what gets stored in the config.
        /// </summary>
        private static string filepath = Path.Combine("UploadFiles","ProductLogo"); //文件路径        

        /// <summary>
        /// 获取数据
        /// </summary>
        public SysProductInfoResponse GetData()
        {
            // A new mapper configuration is built on every call, and properties are matched by
            // name between SysProductConfig and the response.
            MapperConfiguration config = new MapperConfiguration(configExpression => {
                configExpression.CreateMap<SysProductConfig, SysProductInfoResponse>();
            }); //创建映射管理器
            IMapper mapper = config.CreateMapper();
            //执行映射
            return mapper.Map<SysProductInfoResponse>(SysProductConfig.Current);
        }

        /// <summary>
        /// 保存产品信息后的数据
        /// </summary>
        public TelriDor.ResultOutput DoSave(SysProductInfoRequest input)
        {
            TelriDor.ResultOutput result = new TelriDor.ResultOutput();
            try
            {
                MapperConfiguration config = new MapperConfiguration(configExpression => {
                    configExpression.CreateMap<SysProductInfoRequest, SysProductConfig>();
                }); //创建映射管理器
                // The current logo paths overwrite any logos the request carries, so saving the
                // text fields never changes the logos; only the logo actions change them.
                input.MainLogo = SysProductConfig.Current.MainLogo;
                input.LoginLogo = SysProductConfig.Current.LoginLogo;
                SysProductConfig.WriteData(config.CreateMapper().Map<SysProductConfig>(input));
            }
            catch (Exception ex)
            {
                result.Code = "ERROR";
                result.Msg = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// 恢复初始数据
        /// </summary>
        public TelriDor.ResultOutput DoRestore()
        {
            TelriDor.ResultOutput result = new TelriDor.ResultOutput();
            try
            {
                // A fresh SysProductConfig is built from only the current logo paths, so the logos
                // are kept while the other fields take whatever that constructor gives them. After
                // writing, the mapped Current is returned so the page can refill its fields.
                SysProductConfig.WriteData(new SysProductConfig(SysProductConfig.Current.MainLogo,SysProductConfig.Current.LoginLogo));
                MapperConfiguration config = new MapperConfiguration(configExpression => {
                    configExpression.CreateMap<SysProductConfig, SysProductInfoResponse>();
                }); //创建映射管理器
                SysProductInfoResponse sysProductInfo = config.CreateMapper().Map<SysProductInfoResponse>(SysProductConfig.Current);
                result.ResultData = sysProductInfo;
            }
            catch (Exception ex)
            {
                result.Code = "ERROR";
                result.Msg = ex.Message;
            }
            return result;
        }



        #region 登录页面展示的LOGO

        /// <summary>
        /// 保存信息
        /// </summary>
        public TelriDor.ResultOutput DoLoginLogoSave(LogoImgDto dto)
        {
            TelriDor.ResultOutput result=new TelriDor.ResultOutput();
            try
            {
                // If the dto or its file is null, the access below throws, and the catch reports
                // it as an ERROR result.
                var file =dto.loginlogoimage;

                string[] acceptImgTypes = new string[] { "image/png", "image/jpeg", "image/jpg" };

                // Both the declared content type and the lowercased extension must be on their
                // lists. For example, photo.PNG sent as image/png passes, while photo.gif, or a
                // PNG sent as application/octet-stream, gets the error result.
                if (Array.IndexOf(acceptImgTypes, file.ContentType) < 0 || Array.IndexOf(new string[] { ".png", ".jpg", ".jpeg" }, (Path.GetExtension(file.FileName) ?? "").ToLowerInvariant()) < 0) {
                    result.Error("不支持的文件类型（仅支持jpg,png格式）");
                    return result;
                }

                // Throws for an empty upload or one over the size limit, and the catch turns that
                // into an ERROR result before anything on disk is touched.
                FileSizeError(file.ContentLength);
                var directory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, filepath);
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                // The old file has to be removed while Current still points at it, because
                // SetLoginLogo below replaces that path; a default logo is not deleted.
                DeleteLogo(SysProductLogo.LoginLogo);
                // A GUID prefix gives each upload a new name, such as <guid>_loginlogo.png, and
                // the client's extension is kept.
                var FileName = Guid.NewGuid() + "_loginlogo" + Path.GetExtension(file.FileName);
                file.SaveAs(Path.Combine(directory, FileName));
                // The stored path is relative (UploadFiles\ProductLogo\<name>), so it is combined
                // with the base directory whenever the file is deleted.
                SysProductConfig.Current.SetLoginLogo(Path.Combine(filepath, FileName),false);
                result.ResultData = SysProductConfig.Current.LoginLogo;
                result.Success("上传成功");
            }
            catch (Exception ex) {
                result.Code = "ERROR";
                result.Msg = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// 恢复登录LOGO初始数据
        /// </summary>
        public TelriDor.ResultOutput DoLoginLogoRestore()
        {
            TelriDor.ResultOutput result = new TelriDor.ResultOutput();
            try
            {
                DeleteLogo(SysProductLogo.LoginLogo);
                // The file is removed the same way as in DoDeleteLogo; restore differs only by
                // passing true instead of false with the empty path.
                SysProductConfig.Current.SetLoginLogo("",true);
                result.ResultData = SysProductConfig.Current.LoginLogo;
                result.Success("还原成功");
            }
            catch (Exception ex)
            {
                result.Code = "ERROR";
                result.Msg = ex.Message;
            }
            return result;
        }

        #endregion


        #region 首页展示的LOGO

        /// <summary>
        /// 保存首页图片信息
        /// </summary>
        public TelriDor.ResultOutput DoMainLogoSave(LogoImgDto dto) {
            TelriDor.ResultOutput result = new TelriDor.ResultOutput();
            try
            {
                var file = dto.mainlogoimage;

                string[] acceptImgTypes = new string[] { "image/png", "image/jpeg", "image/jpg" };

                // Same type, size and replace steps as the login logo, applied to mainlogoimage
                // and the MainLogo slot with a _mainlogo file name.
                if (Array.IndexOf(acceptImgTypes, file.ContentType) < 0 || Array.IndexOf(new string[] { ".png", ".jpg", ".jpeg" }, (Path.GetExtension(file.FileName) ?? "").ToLowerInvariant()) < 0)
                {
                    result.Error("不支持的文件类型（仅支持jpg,png格式）");
                    return result;
                }

                FileSizeError(file.ContentLength);
                var directory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, filepath);
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                DeleteLogo(SysProductLogo.MainLogo);
                var FileName = Guid.NewGuid() + "_mainlogo" + Path.GetExtension(file.FileName);
                file.SaveAs(Path.Combine(directory, FileName));
                SysProductConfig.Current.SetMainLogo(Path.Combine(filepath, FileName),false);
                result.ResultData = SysProductConfig.Current.MainLogo;
                result.Success("上传成功");
            }
            catch (Exception ex)
            {
                result.Code = "ERROR";
                result.Msg = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// 恢复首页图片初始数据
        /// </summary>
        public TelriDor.ResultOutput DoMainLogoRestore() {
            TelriDor.ResultOutput result = new TelriDor.ResultOutput();
            try
            {
                // Like the login restore, this removes the uploaded file and then clears the path
                // with the flag set to true.
                DeleteLogo(SysProductLogo.MainLogo);
                SysProductConfig.Current.SetMainLogo("", true);
                result.ResultData = SysProductConfig.Current.MainLogo;
                result.Success("还原成功");
            }
            catch (Exception ex)
            {
                result.Code = "ERROR";
                result.Msg = ex.Message;
            }
            return result;
        }
        #endregion

        /// <summary>
        /// 物理删除文件
        /// </summary>
        /// <param name="type"></param>
        private void DeleteLogo(SysProductLogo type){
            // Only a non-default logo is removed from disk, so a default logo is never deleted. A
            // path whose file is already gone is skipped without error.
            if (type == SysProductLogo.MainLogo)
            {
                if (!SysProductConfig.Current.IsDefaultMainLogo)
                {
                    var filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SysProductConfig.Current.MainLogo);
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                }
            }
            else {
                if (!SysProductConfig.Current.IsDefaultLoginLogo)
                {
                    var filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SysProductConfig.Current.LoginLogo);
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                }
            }
            
        }

        /// <summary>
        /// 删除LOGO文件
        /// </summary>
        public TelriDor.ResultOutput DoDeleteLogo(SysProductLogo type) {
            TelriDor.ResultOutput result = new TelriDor.ResultOutput();
            try
            {
                // The file is removed before the path is cleared, because DeleteLogo finds the
                // file through the path still stored in Current.
                DeleteLogo(type);
                if (type == SysProductLogo.MainLogo)
                {
                    SysProductConfig.Current.SetMainLogo("", false);
                    result.ResultData = SysProductConfig.Current.MainLogo;
                }
                else {
                    SysProductConfig.Current.SetLoginLogo("", false);
                    result.ResultData = SysProductConfig.Current.LoginLogo;
                }
                result.Success("删除成功");
            }
            catch (Exception ex) {
                result.Code = "ERROR";
                result.Msg = ex.Message;
            }
            return result;
        }

        private  void FileSizeError(int size) {
            // Size is ContentLength in bytes, and 0 means no file or an empty one. For example,
            // 5,000,000 bytes is more than 4 * 1048576 = 4,194,304 and throws, with the limit in
            // the message.
            if (size == 0)
                throw new Exception("上传的文件不存在或没有内容");
            if (size > (1024 * 1024) *Convert.ToDecimal(fileuplimit))
            {
                throw new Exception($"上传文件大小不能超过{fileuplimit}M字节！");
            }
        }




    }
}

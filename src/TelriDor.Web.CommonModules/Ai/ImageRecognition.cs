/*
 * Holds two script pages. One checks an uploaded image, reads its bytes and returns a status
 * string with AI image config values appended. The other loads question templates for the current
 * system type into the page context when it initialises.
 */
using Microsoft.AspNetCore.Http;
using System;
using System.IO;
using System.Linq;
using System.Reflection.Metadata.Ecma335;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using Newtonsoft.Json;
using NPOI.XWPF.UserModel;
namespace TelriDor.Web.CommonModules.Ai
{
    public class ImageRecognition : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }

        [WebMethod]
        public string UploadImage(ImageRecognitionDto par)
        {
            // 1. 检查文件是否为空
            if (par.File.Length == 0)
            {
                // An empty upload is reported as a returned message, not an exception.
                return "上传的文件不存在或没有内容！";
            }

            // 2. 安全地读取文件流
            using (var stream = par.File.OpenReadStream())
            {
                // The buffer is sized from the stream length, so the whole file is read in one
                // call.
                byte[] fileBytes = new byte[stream.Length];
                stream.Read(fileBytes, 0, fileBytes.Length);
                stream.Seek(0, SeekOrigin.Begin); // 重置流位置


                // The debug flag and the URL setting are appended straight after the prefix with
                // no separator.
                return "上传成功_" + AppConfig.Current.AiImageConfig.IsDebugMode + AppConfig.Current.AiImageConfig.UrlTalbe;
            }
        }

        

    }

    [Serializable]
    public class ImageRecognitionDto
    {
        public string SourceType;
        public IFormFile File;
    }

    public class Question : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();

            // The grid data is loaded once, when the page initialises.
            Context["GridDataSource"] = GetData(); 
        }

        public IHashObjectList GetData()
        {
            // Defaults to 0; S1 maps to 1 and S3 to 2, and the S1 check wins if both were true.
            var systemType = 0;
            if (VersionInfo.IsS1Version())
            {
                systemType = 1;
            }
            else if (VersionInfo.IsS3Version())
            {
                systemType = 2;
            }
            using (var dbContext = IocInstance.Resolve<DbConnection.IDbContextFactory>("").Create())
            {
                // systemType is an int, so the interpolated filter can only be 0, 1 or 2.
                var list = DbConnection.CustomDapperExtensions.Select(dbContext, $@"SELECT Question FROM Ai_Question_Template WHERE QuestionType = 1 AND SystemType = {systemType}");

                return list;
            }
        }
    }
}

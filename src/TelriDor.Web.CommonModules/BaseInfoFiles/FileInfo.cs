/*
 * Holds an uploaded attachment together with the record it belongs to and how it is stored.
 */
using System.Web;
using JalviTec.ORM;
using Galbenia.Web.Validation.Validators;

namespace TelriDor.Web.CommonModules.BaseInfoFiles
{
    /// <summary>档案文件信息实体类</summary>
    public class FileInfo
    {
        //上传文件
        [NotEmpty]
        public HttpPostedFile fileImg = null;
        public string BaseId;
        public string FileComment;
        public int BaseType;
        public string BaseGuid;
        /// <summary>
        /// In the download handler, storage type 1 reads FilePath from disk and 0 sends the stored
        /// data.
        /// </summary>
        public int StorageType;
        public string FilePath;
        public string FileAlias;
        public string FileName;
    }
}

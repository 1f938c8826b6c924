using System;
using System.IO;

namespace TelriDor.Web.Core.PictureManager
{
    /// <summary>
    /// A picture as the pages send it: the query filters of the picture list (FolderID, PicState,
    /// Name), the pictures of a batch (PicIDs, comma-separated), the records they are linked to
    /// (BaseTypeIDS) and, for an upload, the file itself.
    /// </summary>
    [Serializable]
    public class PictureDto
    {
        public long PicID { get; set; }

        public string Name { get; set; }

        public string FileName { get; set; }

        public string FilePath { get; set; }

        /// <summary>
        /// png/jpg/
        /// </summary>
        public string ImgType { get; set; }

        /// <summary>
        /// 图片大小，单位byte
        /// </summary>
        public int Length { get; set; }

        public int FolderID { get; set; }

        public string Comment { get; set; }

        public StorageType StorageType { get; set; }

        public int PicState { get; set; }

        public string PicIDs { get; set; }

        public string BaseTypeIDS { get; set; }

        public bool IsSetDefaultPic { get; set; }

        [NonSerialized]
        private Stream pic;

        /// <summary>
        /// The uploaded file's content.
        /// </summary>
        public Stream Pic { get { return pic; } set { pic = value; } }
    }
}

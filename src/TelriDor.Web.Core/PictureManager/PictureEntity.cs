using System.IO;

namespace TelriDor.Web.Core.PictureManager
{
    /// <summary>
    /// One row of Bas_Picture; Pic is the file content and TableID the storage table that holds
    /// its bytes when pictures are kept in the database.
    /// </summary>
    public class PictureEntity
    {
        public long PicID { get; set; }

        public string Name { get; set; }

        public string FileName { get; set; }

        public string FilePath { get; set; }

        public string ImgType { get; set; }

        public int Length { get; set; }

        public int FolderID { get; set; }

        public string Comment { get; set; }

        public StorageType StorageType { get; set; }

        public int TableID { get; set; }

        public Stream Pic { get; set; }
    }
}

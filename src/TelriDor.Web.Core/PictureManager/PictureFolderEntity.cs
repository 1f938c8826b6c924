namespace TelriDor.Web.Core.PictureManager
{
    /// <summary>
    /// A picture folder of the folder tree (root folders have ParID 0).
    /// </summary>
    public class PictureFolderEntity
    {
        public int FolderID { get; set; }

        public string FolderName { get; set; }

        public int ParID { get; set; }
    }
}

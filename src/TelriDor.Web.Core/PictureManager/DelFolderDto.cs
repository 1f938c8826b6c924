namespace TelriDor.Web.Core.PictureManager
{
    /// <summary>
    /// The folder to delete, by its key or by its ID.
    /// </summary>
    public class DelFolderDto
    {
        public string FolderKey { get; set; }

        public int FolderID { get; set; }
    }
}

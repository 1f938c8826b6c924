namespace TelriDor.Web.Core.PictureManager
{
    /// <summary>
    /// A row that Gp_InsertPictureDT returns for each stored picture.
    /// </summary>
    public class PictureStorageResult
    {
        public long PicID { get; set; }
    }
}

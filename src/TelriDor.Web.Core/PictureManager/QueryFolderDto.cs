namespace TelriDor.Web.Core.PictureManager
{
    /// <summary>
    /// The filter of a folder query.
    /// </summary>
    public class QueryFolderDto
    {
    }
}

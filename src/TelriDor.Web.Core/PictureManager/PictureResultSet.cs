using System.Collections.Generic;

namespace TelriDor.Web.Core.PictureManager
{
    /// <summary>
    /// What an upload gives back: the IDs of the stored pictures and the names that were refused.
    /// </summary>
    public class PictureResultSet
    {
        public List<long> PicIDs { get; set; }

        public string ErrorPics { get; set; }
    }
}

namespace TelriDor.Web.Core.PictureManager
{
    /// <summary>
    /// The login of the cloud picture store (the user settings GjpcloudAccount and
    /// GjpcloudPassword).
    /// </summary>
    public class BravaDorAccount
    {
        public string CloudAccount { get; set; }

        public string CloudAccountPwd { get; set; }
    }
}

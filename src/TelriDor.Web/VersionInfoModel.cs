/*
 * Holds two display strings; VersionUtils fills CruText and caches the instance.
 */
namespace TelriDor.Web
{
    public class VersionInfoModel
    {
        public string CruVer = string.Empty;
        public string CruText = string.Empty;
    }
}

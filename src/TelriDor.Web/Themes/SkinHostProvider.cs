/*
 * Answers every skin host request with the application root path, except resource hosts, where the
 * given source is returned unchanged; the path arguments are not used.
 */
using Galbenia.Web.Themes;
using Galbenia.Web.Common;

namespace TelriDor.Web.Themes
{
    public class SkinHostProvider : ISkinProvider
    {

        public string GetProcessHost(string path)
        {
            return WebUtils.AppRootPath;
        }

        public string GetResourceHost(string src)
        {
            return src;
        }

        public string GetSkinHost(string skinPath)
        {
            return WebUtils.AppRootPath;
        }

        public string GetSkinJsResourceHost(string skinPath)
        {
            return WebUtils.AppRootPath;
        }
    }
}

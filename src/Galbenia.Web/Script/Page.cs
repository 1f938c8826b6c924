namespace Galbenia.Web.Script
{
    /// <summary>
    /// A page's controller.
    /// </summary>
    public abstract class Page : Controller
    {
        /// <summary>
        /// Pages and Ajax calls that need a login send the browser to loginPageUrl while the
        /// session holds nothing under sessionUserKey.
        /// </summary>
        public static void RegisterLoginPage(string loginPageUrl, string sessionUserKey)
        {
            Settings.LoginPageURL = loginPageUrl;
            LoginPageInfo.SessionUserKey = sessionUserKey;
        }

        /// <summary>
        /// A skin file's address: under the folder of the skin the program registered as
        /// "defaultSkin" (ThemeManager), else under the application root. No session value names
        /// another skin.
        /// </summary>
        public static string GetSkinFile(string file, System.Web.SessionState.HttpSessionState session)
        {
            Themes.ThemeManager.ThemePaths.TryGetValue("defaultSkin", out string folder);
            return "~/" + (string.IsNullOrEmpty(folder) ? "" : folder.TrimEnd('/') + "/") + file;
        }
    }
}

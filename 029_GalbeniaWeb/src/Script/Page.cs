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
    }
}

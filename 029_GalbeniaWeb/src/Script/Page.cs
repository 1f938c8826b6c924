namespace Galbenia.Web.Script
{
    /// <summary>
    /// A page's controller.
    /// </summary>
    public abstract class Page : Controller
    {
        /// <summary>
        /// Pages and Ajax calls marked NeedLogin run only while the session holds sessionUserKey;
        /// other page requests are sent to loginPageUrl.
        /// </summary>
        public static void RegisterLoginPage(string loginPageUrl, string sessionUserKey)
        {
            Settings.LoginPageURL = loginPageUrl;
            Settings.ILoginChecker = new SessionLoginChecker(sessionUserKey);
        }
    }
}

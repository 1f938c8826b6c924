namespace Galbenia.Web.Script
{
    public static class LoginPageInfo
    {
        /// <summary>
        /// Where a page that needs a login sends the browser (Settings.LoginPageURL).
        /// </summary>
        public static string LoginPageUrl
        {
            get { return Settings.LoginPageURL; }
        }

        /// <summary>
        /// The session key under which a logged-in user is kept.
        /// </summary>
        public static string SessionUserKey { get; internal set; }
    }
}

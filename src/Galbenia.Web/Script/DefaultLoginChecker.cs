namespace Galbenia.Web.Script
{
    /// <summary>
    /// Used while the program registers no ILoginChecker: a page or Ajax call that needs a login
    /// may run only when the session holds a value under the key Page.RegisterLoginPage
    /// registered.
    /// </summary>
    internal sealed class DefaultLoginChecker : ILoginChecker
    {
        public static readonly DefaultLoginChecker Instance = new DefaultLoginChecker();

        public BusinessLoginInfo CheckHasLogin(LoginValidationInfo validationInfo)
        {
            string userKey = LoginPageInfo.SessionUserKey;
            if (!validationInfo.NeedLogin || string.IsNullOrEmpty(userKey) || validationInfo.HttpContext == null)
                return null;
            var session = new System.Web.HttpContext(validationInfo.HttpContext).Session;
            if (session != null && session[userKey] != null)
                return null;
            return new BusinessLoginInfo { IsLogin = false };
        }
    }
}

using Galbenia.Web.Script;

namespace TelriDor.Web.Authorizations
{
    /// <summary>
    /// The program's login check of pages and Ajax calls: one that needs a login runs only while the
    /// session's user is online under this session (OnlineUserCheck.CheckSessionUser); else the
    /// browser goes to the login page.
    /// </summary>
    public class CustomLoginChecker : ILoginChecker
    {
        public BusinessLoginInfo CheckHasLogin(LoginValidationInfo validationInfo)
        {
            if (!validationInfo.NeedLogin)
                return null;
            var context = validationInfo.HttpContext == null ? null : new System.Web.HttpContext(validationInfo.HttpContext);
            if (OnlineUserCheck.CheckSessionUser(context) == CheckLoginUserStatus.Pass)
                return null;
            return new BusinessLoginInfo { IsLogin = false };
        }
    }
}

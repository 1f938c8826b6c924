using System.Linq;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// The login check that Page.RegisterLoginPage sets: a call that needs a login is refused
    /// while the session lacks the user key.
    /// </summary>
    internal sealed class SessionLoginChecker : ILoginChecker
    {
        private readonly string sessionUserKey;

        public SessionLoginChecker(string sessionUserKey)
        {
            this.sessionUserKey = sessionUserKey;
        }

        public BusinessLoginInfo CheckHasLogin(LoginValidationInfo validationInfo)
        {
            if (!validationInfo.NeedLogin)
            {
                return null;
            }
            var session = validationInfo.HttpContext.Session;
            return new BusinessLoginInfo { IsLogin = session != null && session.Keys.Contains(sessionUserKey) };
        }
    }
}

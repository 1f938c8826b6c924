using Galbenia.Web.Script;
using TelriDor.Web.Logins;

namespace TelriDor.Web
{
    /// <summary>
    /// The ERP login (Logins.LoginService): the account books of a company, the company's name,
    /// and the login itself, which checks the licence before it writes the session.
    /// </summary>
    public interface ILoginService
    {
        IHashObjectList GetAcountList(string companyname);

        string GetCompanyName(long CompanyID);

        LoginResultData Login(UserInput dto);

        /// <summary>
        /// The SaaS login's check (ssologin's first step)
        /// </summary>
        LoginResultData SaasIfLogin(UserInput dto);

        /// <summary>
        /// The SaaS operations login's check and the login itself
        /// </summary>
        LoginResultData SaasOpManageIfLogin(UserInput input);

        ResultInfo SaasOpManageLogin(UserInput input);
    }
}

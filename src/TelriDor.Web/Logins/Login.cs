using Galbenia.Web.Script;

namespace TelriDor.Web.Logins
{
    /// <summary>
    /// 登录页: the SaaS logins ssologin hands on (LoginService's, behind its licence check), the
    /// account sets and login settings the form shows (as ChangeUser), the service contacts, the
    /// login type the page was opened with. S1Login is its skinned form.
    /// </summary>
    [NoNeedLogin]
    public class Login : ChangeUser
    {
        private readonly bool bindForm;

        public Login() : this(true)
        {
        }

        /// <param name="bindForm">whether Initialize fills the form's account sets, login mode and
        /// verification code (S1Login fills them itself)</param>
        public Login(bool bindForm)
        {
            this.bindForm = bindForm;
        }

        public override void Initialize()
        {
            if (bindForm)
            {
                base.Initialize();
            }
        }

        /// <summary>
        /// The page's LoginType parameter: 1 the operations login, 0 (or none) the ERP's
        /// </summary>
        protected string GetLoginType()
        {
            return Request?.QueryString["LoginType"] ?? "0";
        }

        /// <summary>
        /// The service phones and web addresses (FMD_SysConfig) for the client
        /// </summary>
        protected void BindFMD_SysConfig()
        {
            OpManage.Login.Login.BindFMD_SysConfig(this);
        }

        [Galbenia.Web.Ajax.WebMethod()]
        public LoginResultData SaasIfLogin(UserInput input)
        {
            return Resolve<ILoginService>().SaasIfLogin(input);
        }

        [Galbenia.Web.Ajax.WebMethod()]
        public LoginResultData SaasOpManageIfLogin(UserInput input)
        {
            return Resolve<ILoginService>().SaasOpManageIfLogin(input);
        }

        [Galbenia.Web.Ajax.WebMethod()]
        public ResultInfo SaasOpManageLogin(UserInput input)
        {
            return Resolve<ILoginService>().SaasOpManageLogin(input);
        }
    }
}

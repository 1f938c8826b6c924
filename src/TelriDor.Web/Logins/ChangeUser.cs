/*
 * Runs the page where a logged-in operator switches to another user or account set, and the web
 * methods its client calls for that. Initialize puts the login mode, the account-set list and a
 * verification-code flag into Context. UserLogin and SaasUserLogin follow the same path: refuse a
 * switch to the operator who is already signed in, fill the company name in SaaS mode, read the
 * current session's company, account and EID values, call ILoginService.Login, and on "SUCCESS"
 * remove the online-user entry recorded under the values read earlier. Only UserLogin checks the
 * verification code and takes its login mode from configuration.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.Web.Accounts;
using TelriDor.Web.Models.MasterDB;
using System.Collections.Generic;


namespace TelriDor.Web.Logins
{
    public class ChangeUser : Page
    {
        /// <summary>
        /// The verification flag is true only when the setting equals exactly 1, so 0, 2 or any
        /// other value gives false.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            var LoginModer = TelriDor.Web.Config.MasterConfigSettings.LoginMode;
            Context["loginmode"] = LoginModer;
            Context["AccountSets"] = BindAccountSet();

            var isVercode = TelriDor.Web.Config.MasterConfigSettings.IsVerificationCode;
            if (isVercode == 1)
            {
                Context["isvercode"] = true;
            }
            else
            {
                Context["isvercode"] = false;
            }
        }

        /// <summary>
        /// In login mode 1 the account service is never queried and the result is just the
        /// placeholder. In other modes it asks IAccountInfo for the current session company's
        /// account sets. The returned list always has at least one entry.
        /// </summary>
        public IList<AccountList_Model> BindAccountSet()
        {
            IList<AccountList_Model> accountlist = new List<AccountList_Model>();

            if (TelriDor.Web.Config.MasterConfigSettings.LoginMode != 1)
            {
                // The service is resolved for this call only and disposed when the block ends.
                using (var accoutInfo = ResolveAsDisposable<IAccountInfo>())
                {
                    accountlist = accoutInfo.Object.GetDisplayForCompany(SessionManager.CompanyID);
                }
            }

            // A null result from the service becomes an empty list, so Count below cannot throw.
            accountlist = accountlist ?? new List<AccountList_Model>();
            // For example, if the service returns null or no rows, the page gets one placeholder
            // entry whose ID is 0.
            if (accountlist.Count <= 0)
            {
                accountlist.Add(new AccountList_Model { AName = "请选择账套", ID = 0 });
            }

            return accountlist;
        }

        [Galbenia.Web.Ajax.WebMethod()]
        public Galbenia.Web.Script.IHashObjectList GetAcountList(string companyname)
        {
            using (var ts = this.ResolveAsDisposable<TelriDor.Web.ILoginService>())
            {
                return ts.Object.GetAcountList(companyname);
            }
        }

        [Galbenia.Web.Ajax.WebMethod()]
        public IList<AccountList_Model> GetAccount(UserInput input)
        {
            return Resolve<IAccountInfo>().GetUserForAccount(input)?? new List<AccountList_Model>();
        }

        [Galbenia.Web.Ajax.WebMethod()]
        public LoginResultData UserLogin(UserInput input)
        {
            // The checks run in order: missing input first, then an expired or absent stored code,
            // then a mismatch. Equals is ordinal and case-sensitive, so "ab12" does not match
            // "AB12".
            if (TelriDor.Web.Config.MasterConfigSettings.IsVerificationCode == 1)
            {
                if (string.IsNullOrWhiteSpace(input.VerificationCode))
                {
                    return LoginResult.VerificationEmpty();
                }

                if (string.IsNullOrWhiteSpace(VerificationCode.LastValue))
                {
                    return LoginResult.VerificationIsNULL();
                }

                if (!VerificationCode.LastValue.Equals(input.VerificationCode))
                {
                    return LoginResult.VerificationError();
                }
            }

            // The switch is refused only when the account name matches and the name equals either
            // the current user code or the current user name.
            if (input.AText == TelriDor.Web.SessionManager.GetLoginUserInfo().AccountName)
            {
                if (input.Name == TelriDor.Web.SessionManager.UserCode || input.Name == TelriDor.Web.SessionManager.UserName)
                {
                    return new LoginResultData("ERROR", "操作员已经登录不能切换！");
                }               
            }

            // The integer setting is cast directly to the LoginMode enum.
            input.LoginMode = (TelriDor.Web.Models.LoginMode)TelriDor.Web.Config.MasterConfigSettings.LoginMode;

            // A default-constructed result already carries "SUCCESS". It is replaced by Login's
            // result.
            LoginResultData loginresult = new LoginResultData();

            using (var loginService = ResolveAsDisposable<TelriDor.Web.ILoginService>())
            {
                var logService = loginService.Object;

                // Only in SaaS mode with a positive company id does the stored company name
                // replace whatever the client sent.
                if (TelriDor.Web.Config.MasterConfigSettings.IsSaas && SessionManager.CompanyID > 0)
                {
                    input.CompanyName = logService.GetCompanyName(SessionManager.CompanyID);
                }

                // These values are read before Login runs, so the removal below targets the values
                // held before the call.
                long cid = SessionManager.CompanyID;
                int aid = SessionManager.AccountId();
                int eid = SessionManager.EID;

                loginresult = logService.Login(input);

                // The comparison is exact and case-sensitive, so only the literal "SUCCESS"
                // triggers removal of the online entry.
                if (loginresult.Code == "SUCCESS")
                {
                    using (var Manager = ResolveAsDisposable<TelriDor.Web.FrameWorks.RealTime.IOnlineUserManager>())
                    {
                        var OnlineManager = Manager.Object;

                        // Remove is called only when GetUser finds an entry.
                        if (OnlineManager.GetUser(cid, aid, eid) != null)
                        { OnlineManager.Remove(cid, aid, eid); }
                    }
                }
            }

            return loginresult;
        }


        [Galbenia.Web.Ajax.WebMethod()]
        public LoginResultData SaasUserLogin(UserInput input)
        {
            input.LoginMode = TelriDor.Web.Models.LoginMode.GRASP;
            LoginResultData loginresult = new LoginResultData();
            if (input.AText == TelriDor.Web.SessionManager.GetLoginUserInfo().AccountName)
            {
                if (input.Name == TelriDor.Web.SessionManager.UserCode || input.Name == TelriDor.Web.SessionManager.UserName)
                {
                    return new LoginResultData("ERROR", "操作员已经登录不能切换！");
                }
            }

            using (var loginService = ResolveAsDisposable<TelriDor.Web.ILoginService>())
            {
                var logService = loginService.Object;

                if (TelriDor.Web.Config.MasterConfigSettings.IsSaas && SessionManager.CompanyID > 0)
                {
                    input.CompanyName = logService.GetCompanyName(SessionManager.CompanyID);
                }

                long cid = SessionManager.CompanyID;
                int aid = SessionManager.AccountId();
                int eid = SessionManager.EID;

                loginresult = logService.Login(input);

                if (loginresult.Code == "SUCCESS")
                {
                    using (var Manager = ResolveAsDisposable<TelriDor.Web.FrameWorks.RealTime.IOnlineUserManager>())
                    {
                        var OnlineManager = Manager.Object;

                        if (OnlineManager.GetUser(cid, aid, eid) != null)
                        { OnlineManager.Remove(cid, aid, eid); }
                    }
                }
            }

            return loginresult;
        }

    }
}

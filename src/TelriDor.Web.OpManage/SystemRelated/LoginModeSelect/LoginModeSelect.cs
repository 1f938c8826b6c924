/*
 * Page controller that shows and saves the system-wide login settings. Initialize puts default
 * radio and checkbox values into Context, then readLoginMode overwrites them with the values the
 * service reads. saveLoginMode is the web method that passes the two masks straight to the
 * service.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks.Attributes;
using Galbenia.Web.Ajax;
using TelriDor.Web.OpManage.Login.Service;
using TelriDor.Web.Core;
using TelriDor.Web.OpManage.SystemRelated.LoginModeSelect.Service;
using TelriDor.Web.OpManage.SystemRelated.LoginModeSelect.Dto;

namespace TelriDor.Web.OpManage.SystemRelated.LoginModeSelect
{
    [IsLogin(WebSysType.OpManage)]
    public class LoginModeSelect : ParamsPagerController
    {
        public LoginModeSelectService addservice { get; }
        public LoginModeSelect():base()
        {
            addservice = Resolve<LoginModeSelectService>();

        }
        public override void Initialize()
        {
            base.Initialize();
            Context["rbRenLogin"] = true;
            Context["rbJoinLogin"] = false;
            Context["cbForceModify"] = true;
            // Runs after the defaults so the stored values win. Because readLoginMode always sets
            // all three keys, the defaults only remain if this call throws.
            readLoginMode();
        }

        public void readLoginMode()
        {
            var dy = new LoginModeSelectDto();
            var res = addservice.readLoginMode();
            // Only the exact string "1" selects rbJoinLogin. Null, a missing key or any other
            // value falls back to rbRenLogin.
            if (res.loginModel == "1")
            {
                Context["rbRenLogin"] = false;
                Context["rbJoinLogin"] = true;
            }
            else
            {
                Context["rbRenLogin"] = true;
                Context["rbJoinLogin"] = false;
            }
            // The same rule applies here: forced modification is on only for "1", so a missing key
            // turns it off.
            if (res.forceModify == "1")
            {
                Context["cbForceModify"] = true;
            }
            else
            {
                Context["cbForceModify"] = false;
            }
        }


        [WebMethod]
        public void saveLoginMode(int LoginMask, int ForceMask)
        {
            addservice.saveLoginMode(LoginMask, ForceMask);
        }

    }
}

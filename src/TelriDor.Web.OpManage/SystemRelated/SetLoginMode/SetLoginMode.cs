/*
 * Page controller for the login mode. Initialize selects rbJoinLogin when LoginInfo.LoginMode is 1
 * and rbRenLogin otherwise. SaveData stores the posted value under the "LoginMode" key through
 * LoginService.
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

namespace TelriDor.Web.OpManage.SystemRelated.SetLoginMode
{
    [IsLogin(WebSysType.OpManage)]
    public class SetLoginMode : ParamsPagerController
    {
        public override void Initialize()
        {
            base.Initialize();
            if (LoginInfo.LoginMode == 1)
            {
                Context["rbRenLogin"] = false;
                Context["rbJoinLogin"] = true;

            }
            else
            {
                Context["rbRenLogin"] = true;
                Context["rbJoinLogin"] = false;
            }
        }

        [WebMethod]
        public bool SaveData(string data)
        {
            // Passes the value through unparsed and returns LoginService's own success flag.
            return IocResolver.Resolve<LoginService>().SaveSaasLoginData("LoginMode", data);
        }
    }
}

/*
 * Page controller that saves the login type through LoginService under the "LoginType" key and
 * reports the current LoginInfo.LoginType.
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

namespace TelriDor.Web.OpManage.SystemRelated.SetLoginType
{
    [IsLogin(WebSysType.OpManage)]
    public class SetLoginType : ParamsPagerController
    {
        public override void Initialize()
        {
            base.Initialize();
        }
        [WebMethod]
        public bool SaveData(string data)
        {
            // Passes data through as-is and returns LoginService's success flag.
            return IocResolver.Resolve<LoginService>().SaveSaasLoginData("LoginType", data);
        }
        [WebMethod]
        public int GetState()
        {
            // Returned as an int, while SaveData accepts a string.
            return LoginInfo.LoginType;
        }
    }
}

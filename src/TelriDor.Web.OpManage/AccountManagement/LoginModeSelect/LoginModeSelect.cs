/*
 * Page controller marked IsLogin for WebSysType.Web; Initialize runs the inherited
 * ParamsPagerController setup first, then BindCheckButton.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks.Attributes;
using System.Web;

namespace TelriDor.Web.OpManage.AccountManagement.LoginModeSelect
{
    [IsLogin(WebSysType.Web)]
    public class LoginModeSelect : ParamsPagerController
    {
        public override void Initialize()
        {
            base.Initialize();
            // Runs after base.Initialize, so BindCheckButton starts once the inherited setup has
            // finished.
            BindCheckButton();
        }

        private void BindCheckButton()
        {
           
        }


        private void saveLoginMode(int mark)
        {

        }
    }

}

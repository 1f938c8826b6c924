/*
 * Page controller exposing the company's UseWLT flag through two web methods that delegate to
 * SetMobileAppService.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks.Attributes;
using Galbenia.Web.Ajax;
using TelriDor.Web.OpManage.SystemRelated.MobileApp.Service;

namespace TelriDor.Web.OpManage.SystemRelated.MobileApp
{
    [IsLogin(WebSysType.OpManage)]
    public class SetMobileApp : ParamsPagerController
    {
        protected SetMobileAppService service { get; }
        public override void Initialize()
        {
            base.Initialize();
        }

        public SetMobileApp():base()
        {
            service = Resolve<SetMobileAppService>();
        }

        [WebMethod]
        public bool SaveData(string data)
        {
            // The service's "ok"/"false" result is discarded; this always returns true.
            service.UpdateUserWLT(data);
            return true;
        }

        [WebMethod]
        public string GetState()
        {
            // The first call for a company also inserts its default row.
            return service.GetUserWLT();
        }
    }
}

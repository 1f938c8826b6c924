/*
 * Page controller that exposes the verification-code service to web calls: CodeState returns the
 * stored code and SaveData writes a new one.
 */
using Galbenia.Web.Ajax;
using GartaDor.SDK;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks.Attributes;
using TelriDor.Web.OpManage.SystemRelated.SetVerCode.Service;

namespace TelriDor.Web.OpManage.SystemRelated.SetVerCode
{
    [IsLogin(WebSysType.OPManage)]
    public class SetVerCode : ParamsPagerController 
    {

        public SetVerCodeService vercodeservice { get; }
        public SetVerCode()
        {
            // The service is resolved once per controller instance, in the constructor.
            this.vercodeservice = this.Resolve<SetVerCodeService>();
        }
        public override void Initialize()
        {
            base.Initialize();
        }
        [WebMethod]
        public string CodeState()
        {
            return this.vercodeservice.text();
        }
        [WebMethod]
        public bool SaveData(string data)
        {
            // Returns true whenever AddVerCode completes; any exception from it reaches the caller
            // instead of producing false.
            this.vercodeservice.AddVerCode(data);
            return true;
        }
    }
}

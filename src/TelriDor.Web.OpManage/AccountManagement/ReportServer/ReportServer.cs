/*
 * Declares the report-server configuration script page; its Initialize does nothing beyond calling
 * the base page's Initialize.
 */
using TelriDor.Web.Core;
using TelriDor.Web.FrameWorks.Attributes;
using TelriDor.Web.OpManage.AccountManagement.ReportServer;

namespace TelriDor.Web.OpManage.AccountManagement.ReportServer
{
    //账户管理->报表服务器配置
    public class ReportServer: Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
 
            base.Initialize();
        }
    }

}

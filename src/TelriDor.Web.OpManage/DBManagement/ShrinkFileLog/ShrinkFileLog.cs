/*
 * Page, marked IsLogin for AdminWeb, for shrinking database logs. Initialize fills
 * Context["shrinkFileLog"] with the database list from ShrinkFileLogService, and btnOK shrinks the
 * log of the database the client names.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks.Attributes;
using TelriDor.Web.OpManage.DBManagement.ShrinkFileLog.Service;
using System.Web;

namespace TelriDor.Web.OpManage.DBManagement.ShrinkFileLog
{
    [IsLogin(WebSysType.AdminWeb)]
    public class ShrinkFileLog : TelriDor.Web.Core.Pages.ParamsPagerController
    {
        public ShrinkFileLogService addservice { get; }


        public ShrinkFileLog()
        {
            addservice = Resolve<ShrinkFileLogService>();
        }
        public override void Initialize()
        {
            base.Initialize();
            InitData();
        }
        private void InitData()
        {
            Context["shrinkFileLog"] = addservice.DataBases();
        }

        /// <summary>
        /// The name is passed on unchanged, and the service does the escaping. The client gets no
        /// result value; exceptions from the service propagate.
        /// </summary>
        [WebMethod]
        public void btnOK(string name)
        {
            addservice.ShrinkLog(name);
        }
    }
}

/*
 * Page, marked IsLogin for AdminWeb, that lists database-clean maintenance plans and deletes them.
 * The constructor resolves DataBaseCleanService, Initialize puts the plan list into
 * Context["PainDataSource"], and both web methods pass straight through to the service.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks.Attributes;
using TelriDor.Web.OpManage.DBManagement.DataBaseClean.Dto;
using TelriDor.Web.OpManage.DBManagement.DataBaseClean.Service;

namespace TelriDor.Web.OpManage.DBManagement.DataBaseClean
{
    [IsLogin(WebSysType.AdminWeb)]
    public class DataBaseClean : TelriDor.Web.Core.Pages.ParamsPagerController
    {
        public DataBaseCleanService dataservice { get; }

        public DataBaseClean()
        {
            dataservice = Resolve<DataBaseCleanService>();
        }
        public override void Initialize()
        {
            base.Initialize();
            Context["PainDataSource"] = getDataSource();
        }

        [WebMethod]
        public IHashObjectList getDataSource()
        {
            return dataservice.getDataSource();
        }

        [WebMethod]
        public bool NDelPlan(IHashObject data)
        { 
            try
            {
                dataservice.delete(data);
                return true;
            }
           catch
            {
                return false;
            }
        }
    }
}

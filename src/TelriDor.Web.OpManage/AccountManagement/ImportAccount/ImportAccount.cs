/*
 * Web controller for logged-in OpManage users that imports an account set from a chosen database.
 * Initialize stores the service's DataBases() result in Context under DbName for the page to list.
 * doImport refuses in SaaS mode. Otherwise it packs its arguments into an ImportAccountDto and
 * returns ImportAccountService.ImportAccount's result unchanged.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Versions;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Attributes;
using TelriDor.Web.OpManage.AccountManagement.AccountManage.Dto;
using TelriDor.Web.OpManage.AccountManagement.AccountManage.Service;
using TelriDor.Web.OpManage.AccountManagement.ImportAccount.Service;
using Newtonsoft.Json;
using JalviTec.ORM;
using TelriDor.Web.Config;

namespace TelriDor.Web.OpManage.AccountManagement.ImportAccount
{
    [IsLogin(WebSysType.OpManage)]
    public class ImportAccount : ParamsPagerController
    {
        public ImportAccountService importAccountservice { get; }
        public ImportAccount() 
        {
            // The service is resolved once per controller instance, so Initialize and doImport
            // share the same object.
            this.importAccountservice = this.Resolve<ImportAccountService>();
        }
        public override void Initialize()
        {
           
            base.Initialize();
            this.Context["DbName"] = importAccountservice.DataBases();
        }
        [WebMethod]
        public ResultInfo doImport(bool isskip, string dbname, string accountnum, string accountname)
        {
            // When IsSaas is true, an error result is returned before the service is touched.
            if(MasterConfigSettings.IsSaas)
            {
                return new ResultInfo().ToError("非Saas情况才能做账套引入");
            }
            // CompanyID is always 0 for imports made through this page.
            long company = 0;
            string accountnum1 = accountnum;
            string accountname1 = accountname;
            ImportAccountDto dto = new ImportAccountDto();
            dto.IsSkip = isskip;
            dto.DbName = dbname;
            dto.ANum = accountnum1;
            dto.AName = accountname1;
            dto.CompanyID = company;
            // Every import from this page carries the same fixed YunCID value.
            dto.YunCID = "rensatra999999999";
            return importAccountservice.ImportAccount(dto);
        }
    }
}

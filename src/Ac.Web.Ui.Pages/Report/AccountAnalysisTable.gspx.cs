/*
 * Account analysis report page. Initialize sets up the client context with database-backed query
 * conditions, a query scheme keyed by this class's name, and the print and export permission
 * flags. The QueryData web method returns the report built by the resolved analysis service.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Ac.Model;
using Ac.Model.Enum.Report;
using Ac.Model.Report;
using Ac.Model.System;
using Ac.Model.System.Print;
using Ac.Model.QueryParams.Accounting;
using Ac.Core;
using Ac.IBusiness.Report.Ledger;
using Ac.Web.Core;
using SqlSugar;
namespace Ac.Web.Ui.Pages.Report
{
    [NeedLogin]
    public class AccountAnalysisTable : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            //配置查询条件
            Context.SetQueryConditionDataSource(SourceType.Db);

            //配置查询方案
            Context.SetQuerySchemeDataSource(GetType().Name);

            //打印权限
            Context["Limit_Report_AccountAnalysis_Print"] = UserPermission.Limit_Report_AccountAnalysis_Print;

            //导出权限
            Context["Limit_Report_AccountAnalysis_Export"] = UserPermission.Limit_Report_AccountAnalysis_Export;
        }

        [WebMethod]
        public ObjResult<AccountAnalysisTableDto> QueryData(AccountAnalysisTableQueryParams par)
        {
            // The parameters go to the service as received; unlike the other report pages, Sid is
            // not set to the logged-in ledger when it is zero.
            return IocManager.Resolve<IAccountAnalysisTableService>().QueryData(par);
        }
    }
}

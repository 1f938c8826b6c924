/*
 * Serves the general ledger report page. Initialize registers the page's sources, publishes
 * permissions and installs a grid source with null parameters. That source returns an empty table
 * until parameters arrive and the general ledger query permission is held. GetAccountList is a web
 * method that asks the same service for accounts and filters them by level range and, optionally,
 * to accounts without children. Both paths replace a zero Sid with the logged-in user's before
 * calling the service.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Models;
using Ac.IBusiness.Report.Ledger;
using Ac.Model.QueryParams.Accounting;
using Ac.Web.Core;

namespace Ac.Web.Ui.Pages.Report
{
    /// <summary>
    /// 总账表
    /// </summary>
    [NeedLogin]
    public class GeneralLedger : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context.SetQueryConditionDataSource(SourceType.GeneralLedger);
            Context.SetGridColumnDataSource(SourceType.GeneralLedger);
            Context.SetQuerySchemeDataSource(Model.Enum.Report.QuerySchemeType.GeneralLedger);
            Context["Limit_Report_GeneralLedger_Print"] = UserPermission.Limit_Report_GeneralLedger_Print;
            Context["Limit_Report_GeneralLedger_Export"] = UserPermission.Limit_Report_GeneralLedger_Export;
            Context["Limit_Report_SubsidiaryLedgers_Query"] = UserPermission.Limit_Report_SubsidiaryLedgers_Query;
            Context["GridDataSource"] = new GeneralLedgerMemoryDataSource(null);
        }
        [WebMethod]
        public ObjResult<List<Ac_Bas_Account_Dto>> GetAccountList(GeneralLedgerQueryParams par)
        {
            par.Sid = par.Sid == 0 ? LoginUserInfo.Sid : par.Sid;
            // Keeps accounts whose Leveal lies between ATypeGradeStart and ATypeGradeEnd
            // inclusive. When DisplayEndLevelAccount is true only accounts with SonNum 0 pass;
            // otherwise SonNum is compared with itself and every account in range passes. Example:
            // a range of 1 to 2 with the flag set keeps level 1 and level 2 accounts that have no
            // children.
            return new ObjResult<List<Ac_Bas_Account_Dto>>(IocManager.Resolve<IGeneralLedgerService>().GetAccountList(par).Where(s => s.Leveal >= par.ATypeGradeStart && s.Leveal <= par.ATypeGradeEnd && s.SonNum == (par.DisplayEndLevelAccount ? 0 : s.SonNum)).ToList());
        }
    }

    /// <summary>
    /// 分页
    /// </summary>
    [Serializable]
    public class GeneralLedgerMemoryDataSource : DbPagerDataSource<GeneralLedgerQueryParams>
    {
        public GeneralLedgerMemoryDataSource(GeneralLedgerQueryParams par)
        {
            queryParams = par;
        }
        //数据
        protected override DataTable DoQuery()
        {
            if (queryParams == null) { return new DataTable(); }
            if (!UserPermission.Limit_Report_GeneralLedger_Query) { return new DataTable(); }
            queryParams.Sid = queryParams.Sid == 0 ? LoginUserInfo.Sid : queryParams.Sid;
            return IocManager.Resolve<IGeneralLedgerService>().GetPageList(queryParams).ToDataTable();
        }
    }

}

/*
 * Serves the subsidiary ledger page. Initialize registers its query sources, publishes print and
 * export permissions and installs a grid source with null parameters. That source returns an empty
 * table until parameters arrive and the subsidiary ledger query permission is held. Two web
 * methods use the same service: GetAccountList returns the service's account list unfiltered, and
 * GetBatchPrintData builds print data for the given conditions and an array of accounts. Every
 * entry point replaces a zero Sid with the logged-in user's first.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System;
using System.Collections.Generic;
using System.Data;
using Ac.IBusiness.Report.Ledger;
using Ac.Model;
using Ac.Model.BaseInfo;
using Ac.Model.QueryParams.Accounting;
using Ac.Model.System.Print;
using Ac.Web.Core;
using Models;

namespace Ac.Web.Ui.Pages.Report
{
    /// <summary>
    /// 明细账
    /// </summary>
    [NeedLogin]
    public class SubsidiaryLedgerList : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context.SetQueryConditionDataSource(SourceType.SubsidiaryLedger);
            Context.SetGridColumnDataSource(SourceType.SubsidiaryLedger);
            Context.SetQuerySchemeDataSource(Model.Enum.Report.QuerySchemeType.SubsidiaryLedger);
            Context["Limit_Report_SubsidiaryLedgers_Print"] = UserPermission.Limit_Report_SubsidiaryLedgers_Print;
            Context["Limit_Report_SubsidiaryLedgers_Export"] = UserPermission.Limit_Report_SubsidiaryLedgers_Export;
            Context["GridDataSource"] = new SubsidiaryLedgerListMemoryDataSource(null);
        }
        [WebMethod]
        public ObjResult<List<Ac_Bas_Account_Dto>> GetAccountList(SubsidiaryLedgerListQueryParams par)
        {
            par.Sid = par.Sid == 0 ? LoginUserInfo.Sid : par.Sid;
            return new ObjResult<List<Ac_Bas_Account_Dto>>(IocManager.Resolve<ISubsidiaryLedgerListService>().GetAccountList(par));
        }
        [WebMethod]
        public ObjResult<PrintResultDto> GetBatchPrintData(SubsidiaryLedgerListQueryParams par, BasInfo[] atypeArray)
        {
            par.Sid = par.Sid == 0 ? LoginUserInfo.Sid : par.Sid;
            return new ObjResult<PrintResultDto>(IocManager.Resolve<ISubsidiaryLedgerListService>().Print(par, atypeArray));
        }
    }

    /// <summary>
    /// 分页
    /// </summary>
    [Serializable]
    public class SubsidiaryLedgerListMemoryDataSource : DbPagerDataSource<SubsidiaryLedgerListQueryParams>
    {
        public SubsidiaryLedgerListMemoryDataSource(SubsidiaryLedgerListQueryParams par)
        {
            queryParams = par;
        }
        //数据
        protected override DataTable DoQuery()
        {
            if (queryParams == null) { return new DataTable(); }
            if (!UserPermission.Limit_Report_SubsidiaryLedgers_Query) { return new DataTable(); }
            queryParams.Sid = queryParams.Sid == 0 ? LoginUserInfo.Sid : queryParams.Sid;
            return IocManager.Resolve<ISubsidiaryLedgerListService>().GetPageList(queryParams).ToDataTable();
        }
    }

}

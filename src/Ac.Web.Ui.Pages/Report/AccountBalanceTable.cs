/*
 * Serves the account balance report page. Initialize registers the query condition, grid column
 * and query scheme sources, and passes the print, export and subsidiary ledger query permissions
 * to the page. It also installs a grid source created with null parameters. That source later
 * receives real query parameters. Its DoQuery returns an empty table until parameters exist and
 * the user holds the balance query permission; after that it fills in Sid and pages through the
 * balance service.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System;
using System.Data;
using Ac.IBusiness.Report.Ledger;
using Ac.Model.QueryParams.Accounting;
using Ac.Web.Core;

namespace Ac.Web.Ui.Pages.Report
{
    /// <summary>
    /// 余额表
    /// </summary>
	[NeedLogin]
    public class AccountBalanceTable : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context.SetQueryConditionDataSource(SourceType.AccountBalanceTable);
            Context.SetGridColumnDataSource(SourceType.AccountBalanceTable);
            Context.SetQuerySchemeDataSource(Model.Enum.Report.QuerySchemeType.AccountBalanceTable);
            // With null parameters the first grid load returns an empty table, so no service query
            // runs before conditions are submitted.
            Context["GridDataSource"] = new AccountBalanceTableListDataSource(null);
            Context["Limit_Report_AccountBalance_Print"] = UserPermission.Limit_Report_AccountBalance_Print;
            Context["Limit_Report_AccountBalance_Export"] = UserPermission.Limit_Report_AccountBalance_Export;
            Context["Limit_Report_SubsidiaryLedgers_Query"] = UserPermission.Limit_Report_SubsidiaryLedgers_Query;
        }
    }

    /// <summary>
    /// 分页
    /// </summary>
    [Serializable]
    public class AccountBalanceTableListDataSource : DbPagerDataSource<AccountBalanceTableQueryParams>
    {
        public AccountBalanceTableListDataSource(AccountBalanceTableQueryParams par)
        {
            queryParams = par;
        }
        //数据
        protected override DataTable DoQuery()
        {
            if (queryParams == null) { return new DataTable(); }
            if (!UserPermission.Limit_Report_AccountBalance_Query) { return new DataTable(); }
            // A Sid of zero means none was given, so the logged-in user's Sid is used; any other
            // value is kept as passed.
            queryParams.Sid = queryParams.Sid == 0 ? LoginUserInfo.Sid : queryParams.Sid;
            return IocManager.Resolve<IAccountBalanceTableService>().GetPageList(queryParams).ToDataTable();
        }
    }
}

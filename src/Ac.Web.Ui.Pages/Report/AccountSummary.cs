/*
 * Serves the account summary report page in the same way as the other ledger reports. Initialize
 * sets up the query condition, column and scheme sources, publishes the print, export and
 * subsidiary ledger query permissions, and installs a grid source with null parameters. That
 * source's DoQuery returns an empty table when there are no parameters, when BillDateStart is
 * still DateTime.MinValue, or when the user lacks the summary query permission. Only otherwise
 * does it resolve the summary service and page through its results.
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
    /// 科目汇总表
    /// </summary>
	[NeedLogin]
    public class AccountSummary : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context.SetQueryConditionDataSource(SourceType.AccountSummary);
            Context.SetGridColumnDataSource(SourceType.AccountSummary);
            Context.SetQuerySchemeDataSource(Model.Enum.Report.QuerySchemeType.AccountSummary);
            Context["Limit_Report_AccountSummary_Print"] = UserPermission.Limit_Report_AccountSummary_Print;
            Context["Limit_Report_AccountSummary_Export"] = UserPermission.Limit_Report_AccountSummary_Export;
            Context["Limit_Report_SubsidiaryLedgers_Query"] = UserPermission.Limit_Report_SubsidiaryLedgers_Query;
            Context["GridDataSource"] = new AccountSummaryListDataSource(null);
        }
    }

    /// <summary>
    /// 分页
    /// </summary>
    [Serializable]
    public class AccountSummaryListDataSource : DbPagerDataSource<AccountSummaryQueryParams>
    {
        public AccountSummaryListDataSource(AccountSummaryQueryParams par)
        {
            queryParams = par;
        }
        //数据
        protected override DataTable DoQuery()
        {
            // BillDateStart left at DateTime.MinValue means no start date was supplied, and the
            // summary is never queried without one.
            if (queryParams == null || queryParams.BillDateStart == DateTime.MinValue)
            {
                return new DataTable();
            }
            if (!UserPermission.Limit_Report_AccountSummary_Query) { return new DataTable(); }
            // A zero Sid falls back to the logged-in user's Sid; a nonzero Sid from the parameters
            // is kept.
            queryParams.Sid = queryParams.Sid == 0 ? LoginUserInfo.Sid : queryParams.Sid;
            return IocManager.Resolve<IAccountSummaryService>().GetPageList(queryParams).ToDataTable();
        }
    }
}

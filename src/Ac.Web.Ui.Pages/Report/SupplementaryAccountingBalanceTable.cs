/*
 * Serves the supplementary accounting balance page. Initialize takes its query conditions from
 * SourceType.KeepTrace, while the columns and query scheme use the page's own type. It publishes
 * the auxiliary accounting print and export permissions plus the subsidiary ledger query
 * permission, and installs a grid source with null parameters. That source returns an empty table
 * without parameters or without the auxiliary accounting balance query permission. Otherwise it
 * defaults a zero Sid to the logged-in user's and pages through the balance service.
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
    /// 辅助核算余额表
    /// </summary>
	[NeedLogin]
    public class SupplementaryAccountingBalanceTable : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            // The condition source is shared with KeepTrace rather than named after this page, so
            // edits to that source apply here too.
            Context.SetQueryConditionDataSource(SourceType.KeepTrace);
            Context.SetGridColumnDataSource(SourceType.SupplementaryAccountingBalanceTable);
            Context.SetQuerySchemeDataSource(Model.Enum.Report.QuerySchemeType.SupplementaryAccountingBalanceTable);
            Context["Limit_Report_AuxiliaryAccountingBalance_Print"] = UserPermission.Limit_Report_AuxiliaryAccountingBalance_Print;
            Context["Limit_Report_AuxiliaryAccountingBalance_Export"] = UserPermission.Limit_Report_AuxiliaryAccountingBalance_Export;
            Context["Limit_Report_SubsidiaryLedgers_Query"] = UserPermission.Limit_Report_SubsidiaryLedgers_Query;
            Context["GridDataSource"] = new SupplementaryAccountingBalanceTableDataSource(null);
        }
    }

    /// <summary>
    /// 分页
    /// </summary>
    [Serializable]
    public class SupplementaryAccountingBalanceTableDataSource : DbPagerDataSource<SupplementaryAccountingBalanceTableQueryParams>
    {
        public SupplementaryAccountingBalanceTableDataSource(SupplementaryAccountingBalanceTableQueryParams par)
        {
            queryParams = par;
        }
        //数据
        protected override DataTable DoQuery()
        {
            if (queryParams == null) { return new DataTable(); }
            if (!UserPermission.Limit_Report_AuxiliaryAccountingBalance_Query) { return new DataTable(); }
            queryParams.Sid = queryParams.Sid == 0 ? LoginUserInfo.Sid : queryParams.Sid;
            return IocManager.Resolve<ISupplementaryAccountingBalanceTableService>().GetPageList(queryParams).ToDataTable();
        }
    }
}

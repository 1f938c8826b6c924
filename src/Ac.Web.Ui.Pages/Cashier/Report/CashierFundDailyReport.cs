/*
 * Fund daily report page, built the same way as the balance sheet page. Initialize publishes query
 * schemes, conditions, grid columns and print and export flags, then binds an empty data source.
 * DoQuery loads rows from ICashierFundDailyReportService once the client sends parameters.
 */
using Ac.Core.Cache;
using Ac.IBusiness.Cashier.Report;
using Ac.Model.Enum;
using Ac.Model.QueryParams.Cashier;
using Ac.Web.Core;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Models;
using System;
using System.Data;

namespace Ac.Web.Ui.Pages.Cashier.Report
{
    public class CashierFundDailyReport: Page
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context.SetQuerySchemeDataSource(this.GetType().Name);
            this.Context.SetQueryConditionDataSource(SourceType.CashierCommon);
            this.Context.SetGridColumnDataSource(SourceType.CashierCommon);
            this.Context[nameof(UserPermission.Limit_CashierJournal_Query)] = UserPermission.Limit_CashierJournal_Query;
            this.Context[nameof(UserPermission.Limit_CashierFundDailyReport_Print)] = UserPermission.Limit_CashierFundDailyReport_Print;
            this.Context[nameof(UserPermission.Limit_CashierFundDailyReport_Export)] = UserPermission.Limit_CashierFundDailyReport_Export;

            // With null parameters the grid stays empty until a query is submitted.
            this.Context["GridDataSource"] = new CashierFundDailyReportDataSource(null);
        }
    }
        [Serializable]
        public class CashierFundDailyReportDataSource : DbPagerDataSource<CashierFundDailyReportQueryParams>
        {
            public CashierFundDailyReportDataSource(CashierFundDailyReportQueryParams par)
            {
                this.queryParams = par;
            }
            protected override DataTable DoQuery()
            {
                // An empty table is returned, with no service call, when parameters are missing,
                // DateStart is still DateTime.MinValue, or Limit_CashierFundDailyReport_Query is
                // false.
                if (queryParams == null || queryParams.DateStart == DateTime.MinValue || (!UserPermission.Limit_CashierFundDailyReport_Query))
                {
                    return new DataTable();
                }
                // A zero Sid is set to 2 before the query, and other values pass through.
                queryParams.Sid = queryParams.Sid==0 ? 2 : queryParams.Sid;
                return IocManager.Resolve<ICashierFundDailyReportService>().GetList(queryParams).ToDataTable();
            }
        }
}

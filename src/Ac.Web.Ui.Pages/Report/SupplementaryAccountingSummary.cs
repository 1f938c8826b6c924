/*
 * Builds the supplementary ledger summary page and its grid data source. Initialize registers
 * query conditions, the query scheme and permission flags, including the subsidiary ledger query
 * flag, and installs an empty data source. When the user queries, the data source checks its start
 * date and permission, fills in the Sid and converts the service's page list into a DataTable.
 */
using System;
using System.Data;
using System.Web;
using Ac.IBusiness.Report.Ledger;
using Ac.Model.Enum.Report;
using Ac.Model.QueryParams.Accounting;
using Ac.Model.Report;
using Ac.Web.Core;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

namespace Ac.Web.Ui.Pages.Report
{
    /// <summary>
    /// 补充账簿汇总表
    /// </summary>
    [NeedLogin]
    public class SupplementaryAccountingSummary : Page
    {

        public override void Initialize()
        {
            base.Initialize();

            Context.SetQueryConditionDataSource(SourceType.SupplementaryAccountingSummaryDataSource);
            Context.SetQuerySchemeDataSource(QuerySchemeType.SupplementaryAccountingSummary);

            Context["Limit_Report_SupplementaryAccountingSummary_Print"] = UserPermission.Limit_Report_SupplementaryAccountingSummary_Print;
            Context["Limit_Report_SupplementaryAccountingSummary_Export"] = UserPermission.Limit_Report_SupplementaryAccountingSummary_Export;

            Context["Limit_Report_SubsidiaryLedgers_Query"] = UserPermission.Limit_Report_SubsidiaryLedgers_Query;

            // Null parameters make DoQuery return an empty table, so nothing is queried until the
            // user submits conditions.
            Context["GridDataSource"] = new SupplementaryAccountingSummaryDataSource(null);
        }
    }
    [Serializable]
    public class SupplementaryAccountingSummaryDataSource : DbPagerDataSource<SupplementaryAccountingSummaryQueryParams>
    {
        public SupplementaryAccountingSummaryDataSource(SupplementaryAccountingSummaryQueryParams par)
        {
            queryParams = par;
        }

        protected override DataTable DoQuery()
        {
            // A BillDateStart of DateTime.MinValue means no start date was bound, so no query
            // runs.
            if (queryParams == null || queryParams.BillDateStart == DateTime.MinValue)
            {
                return new DataTable();
            }

            if (!UserPermission.Limit_Report_SupplementaryAccountingSummary_Query)
            {
                return new DataTable();
            }
            // A Sid of 0 is replaced by the logged-in user's; a nonzero Sid from the client is
            // kept.
            queryParams.Sid = queryParams.Sid == 0 ? LoginUserInfo.Sid : queryParams.Sid;
            var data = IocManager.Resolve<ISupplementaryAccountingSummaryService>().GetPageList(queryParams);
            return data.ToDataTable();
        }

    }
}

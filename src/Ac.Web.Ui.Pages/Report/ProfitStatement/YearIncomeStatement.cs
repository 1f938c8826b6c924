/*
 * Supplies rows for a yearly income and expense grid: the data source returns an empty table when
 * it has no parameters or the user lacks the query permission, and otherwise returns the DataTable
 * held in the service result's data field. The YearIncomeStatement page adds nothing to Page.
 */
using System;
using System.Data;
using Ac.IBusiness.Report.Ledger;
using Ac.Model.Enum.Report;
using Ac.Model.QueryParams.Accounting;
using Ac.Model.Report;
using Ac.Model.Report.Template;
using Ac.Web.Core;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

namespace Ac.Web.Ui.Pages.Report.ProfitStatement
{
    /// <summary>
    /// 年度收支明细表
    /// </summary>
    [Serializable]
    public class YearIncomeStatementDataSource : DbPagerDataSource<YearIncomeStatementQueryParams>
    {
        public YearIncomeStatementDataSource(YearIncomeStatementQueryParams par)
        {
            queryParams = par;
        }

        protected override DataTable DoQuery()
        {
            if (queryParams == null)
            {
                return new DataTable();
            }

            if (!UserPermission.Limit_Report_YearIncomeStatement_Query)
            {
                return new DataTable();
            }

            var data = IocManager.Resolve<IYearIncomeStatementService>().GetData(queryParams);
            return data.data;

        }
    }
    public class YearIncomeStatement : Page
    {
       
    }
}

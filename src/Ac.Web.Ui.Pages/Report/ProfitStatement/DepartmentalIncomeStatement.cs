/*
 * Department income and expense detail page: Initialize registers the query conditions shared with
 * the supplementary ledger summary, this report's query scheme and the print and export flags.
 * GetList swaps a Sid of 0 for the logged-in user's, then returns the resolved service's result
 * unchanged.
 */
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
    /// 部门收支明细查询
    /// </summary>

    public class DepartmentalIncomeStatement : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            Context.SetQueryConditionDataSource(SourceType.SupplementaryAccountingSummaryDataSource);
            Context.SetQuerySchemeDataSource(QuerySchemeType.DepartmentalIncomeStatement);

            Context["Limit_Report_DepartmentalIncomeStatement_Print"] = UserPermission.Limit_Report_DepartmentalIncomeStatement_Print;
            Context["Limit_Report_DepartmentalIncomeStatement_Export"] = UserPermission.Limit_Report_DepartmentalIncomeStatement_Export;

        }

        [WebMethod]
        public ObjResult<DepartmentalIncomeStatementDto> GetList(DepartmentalIncomeStatementQueryParams par)
        {
            par.Sid = par.Sid == 0 ? LoginUserInfo.Sid : par.Sid;
            var data = IocManager.Resolve<IDepartmentalIncomeStatementService>().GetData(par);

            return data;
        }
    }
}

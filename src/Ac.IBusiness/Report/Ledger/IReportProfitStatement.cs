/*
 * Contract that saves profit statement rows and queries them for a list of formula report
 * parameter sets.
 */
using Ac.Model;
using Ac.Model.QueryParams.Accounting;
using Ac.Model.Report;
using System.Collections.Generic;

namespace Ac.IBusiness.Report.Ledger
{
    public interface IReportProfitStatement
    {
        ObjResult<bool> Save(List<ReportProfitStatementDto> parList);

        List<ReportProfitStatementDto> Query(List<FormulaReportQueryParams> par);
    }
}

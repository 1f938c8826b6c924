/*
 * Contract that builds profit statement rows from formula report parameters, returned as a list in
 * ObjResult.
 */
using Ac.Model;
using Ac.Model.QueryParams.Accounting;
using Ac.Model.Report;
using System.Collections.Generic;

namespace Ac.IBusiness.Report.Ledger
{
    /// <summary>
    /// 利润表查询Service
    /// </summary>
    public interface IProfitStatementQueryService
    {
        ObjResult<List<ReportProfitStatementDto>> GetList(FormulaReportQueryParams par);
    }
}

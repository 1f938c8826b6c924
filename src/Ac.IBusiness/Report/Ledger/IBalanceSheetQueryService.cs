/*
 * Contract that builds balance sheet rows from formula report parameters, returned as a list in
 * ObjResult.
 */
using Ac.Model;
using Ac.Model.QueryParams.Accounting;
using Ac.Model.Report;
using System.Collections.Generic;

namespace Ac.IBusiness.Report.Ledger
{
    /// <summary>
    /// 资产负债表查询Service
    /// </summary>
    public interface IBalanceSheetQueryService
    {
        ObjResult<List<ReportBalanceSheetDto>> GetList(FormulaReportQueryParams par);
    }
}

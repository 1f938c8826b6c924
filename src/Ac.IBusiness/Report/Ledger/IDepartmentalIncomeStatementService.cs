/*
 * Contract that returns department income statement data for the given query, wrapped in
 * ObjResult.
 */
using Ac.Model;
using Ac.Model.QueryParams.Accounting;
using Ac.Model.Report;

namespace Ac.IBusiness.Report.Ledger
{
    /// <summary>
    /// 核算部门收入统计表Service
    /// </summary>
    public interface IDepartmentalIncomeStatementService
    {
        ObjResult<DepartmentalIncomeStatementDto> GetData(DepartmentalIncomeStatementQueryParams par);
    }
}

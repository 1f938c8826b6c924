/*
 * Contract that returns the yearly income statement as a DataTable in ObjResult, not as a fixed
 * DTO type.
 */
using Ac.Model;
using Ac.Model.QueryParams.Accounting;
using System.Data;

namespace Ac.IBusiness.Report.Ledger
{
    /// <summary>
    /// 部门收入年统计表Service
    /// </summary>
    public interface IYearIncomeStatementService
    {
        ObjResult<DataTable> GetData(YearIncomeStatementQueryParams par);
    }
}

using Ac.Model.Report;
using Ac.Model.QueryParams.Accounting;

namespace Ac.IBusiness.Report.Ledger
{
    /// <summary>
    /// 多月对照分析表
    /// </summary>
    public interface IMonthlyComparativeNnalysisService
    {
        /// <summary>
        /// 列表
        /// </summary>
        /// <returns></returns>
        ObjResult<MonthlyComparativeNnalysisDto> GetList(MonthlyComparativeNnalysisQueryParams par);
    }
}

using Ac.Model.Accounting;
using Ac.Model.Report;

namespace Ac.IBusiness.Report.Ledger
{
    /// <summary>
    /// 科目分析表
    /// </summary>
    public interface IAccountAnalysisTableService
    {
        /// <summary>
        /// 查询报表数据
        /// </summary>
        /// <param name="par">查询参数</param>
        /// <returns>分析表数据</returns>
        ObjResult<AccountAnalysisTableDto> QueryData(Model.QueryParams.Accounting.AccountAnalysisTableQueryParams par);
    }
}

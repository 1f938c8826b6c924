using Ac.Model.Report;

namespace Ac.IBusiness.Report.Ledger
{
    /// <summary>
    /// 凭证汇总表
    /// </summary>
    public interface IVoucherSummaryListService
    {
        /// <summary>
        /// 获取凭证汇总表数据
        /// </summary>
        /// <param name="par">查询参数</param>
        /// <returns>凭证汇总表数据</returns>
        Model.Report.VoucherSummaryReportDto GetReportData(Model.QueryParams.Accounting.VoucherSummaryListQueryParams par);
    }
}

using System.Collections.Generic;
using Ac.Model.Report;

namespace Ac.IBusiness.Report.Ledger
{
    /// <summary>
    /// 明细账服务接口V2
    /// </summary>
    public interface ISubsidiaryLedgerListServiceV2
    {
        /// <summary>
        /// 获取明细账列表
        /// </summary>
        /// <param name="par">查询参数</param>
        /// <returns>明细账数据列表</returns>
        List<SubsidiaryLedgerListDto> GetPageList(Model.QueryParams.Accounting.SubsidiaryLedgerListQueryParams par);

        /// <summary>
        /// 获取科目列表
        /// </summary>
        /// <param name="par">查询参数</param>
        /// <returns>科目数据列表</returns>
        List<SubsidiaryLedgerListAtypeDto> GetAccountList(Model.QueryParams.Accounting.SubsidiaryLedgerListQueryParams par);

        /// <summary>
        /// 类型账页
        /// </summary>
        /// <param name="par"></param>
        /// <param name="atypeArray"></param>
        /// <returns></returns>
        Model.System.Print.PrintResultDto Print(Model.QueryParams.Accounting.SubsidiaryLedgerListQueryParams par, SubsidiaryLedgerListAtypeDto[] atypeArray);
    }
}

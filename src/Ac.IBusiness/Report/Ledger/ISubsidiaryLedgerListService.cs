/*
 * Contract for the subsidiary ledger: ledger rows, the account list and a print view, all built
 * from the same query parameters.
 */
using System.Collections.Generic;
using Ac.Model.BaseInfo;
using Ac.Model.QueryParams.Accounting;
using Ac.Model.Report;
using Models;
using Ac.Model.System.Print;

namespace Ac.IBusiness.Report.Ledger
{
    public interface ISubsidiaryLedgerListService
    {
        List<SubsidiaryLedgerListDto> GetPageList(SubsidiaryLedgerListQueryParams par);

        /// <summary>
        /// Shares the ledger's parameters, so the accounts can be fetched for the same query; Print
        /// also takes an atype array.
        /// </summary>
        List<Ac_Bas_Account_Dto> GetAccountList(SubsidiaryLedgerListQueryParams par);

        /// <summary>
        /// 打印试图
        /// </summary>
        /// <param name="par"></param>
        /// <param name="atypeArray"></param>
        /// <returns></returns>
        PrintResultDto Print(SubsidiaryLedgerListQueryParams par, BasInfo[] atypeArray);
    }
}

/*
 * Contract that returns account balance table rows for the given query parameters.
 */
using System.Collections.Generic;
using Ac.Model.QueryParams.Accounting;
using Ac.Model.Report;

namespace Ac.IBusiness.Report.Ledger
{
    public interface IAccountBalanceTableService
    {
        List<AccountBalanceTableListDto> GetPageList(AccountBalanceTableQueryParams par);
    }
}

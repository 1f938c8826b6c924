/*
 * Contract that returns supplementary accounting balance rows for the given query parameters.
 */
using Ac.Model.QueryParams.Accounting;
using Ac.Model.Report;
using System.Collections.Generic;

namespace Ac.IBusiness.Report.Ledger
{
    public interface ISupplementaryAccountingBalanceTableService
    {
        List<SupplementaryAccountingBalanceTableListDto> GetPageList(SupplementaryAccountingBalanceTableQueryParams par);
    }
}

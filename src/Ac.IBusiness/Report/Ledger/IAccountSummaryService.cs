/*
 * Contract that returns account summary rows for the given query parameters.
 */
using Ac.Model.QueryParams.Accounting;
using Ac.Model.Report;
using System.Collections.Generic;

namespace Ac.IBusiness.Report.Ledger
{
    public interface IAccountSummaryService
    {
        List<AccountSummaryListDto> GetPageList(AccountSummaryQueryParams par);
    }
}

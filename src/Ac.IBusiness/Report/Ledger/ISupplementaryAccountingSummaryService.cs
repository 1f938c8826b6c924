/*
 * Contract that returns supplementary accounting summary rows for the given query parameters.
 */
using System.Collections.Generic;
using Ac.Model.QueryParams.Accounting;
using Ac.Model.Report;

namespace Ac.IBusiness.Report.Ledger
{
    public interface ISupplementaryAccountingSummaryService
    {
        List<SupplementaryAccountingSummaryListDto> GetPageList(SupplementaryAccountingSummaryQueryParams par);
    }
}

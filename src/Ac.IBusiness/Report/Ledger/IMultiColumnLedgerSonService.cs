/*
 * Mirrors the multi-column ledger contract, with the same parameters and an untyped result.
 */
using Ac.Model.QueryParams.Accounting;

namespace Ac.IBusiness.Report.Ledger
{
    public interface IMultiColumnLedgerSonService
    {
        object GetData(MultiColumnLedgerQueryParams par);
    }
}

/*
 * Contract for building a supplementary accounting balance table from a voucher item parameter
 * object.
 */
using Ac.Model.QueryParams.Accounting;
using Ac.Model.Report;

namespace Ac.IBusiness.Accounting
{
    public interface IAccountBalanceService
    {
        SupplementaryAccountingBalanceTableListDto GetBalance(AccountingVoucherItemParsms par);
    }
}

/*
 * Contract that reorders voucher numbers using the given sort parameters.
 */
using Ac.Model;
using Ac.Model.Accounting;
using Ac.Model.S3;

namespace Ac.IBusiness.Accounting
{
    public interface IVoucherNoSortService
    {
        ObjResult<bool> Sort(VoucherNoSortDto par);
    }
}

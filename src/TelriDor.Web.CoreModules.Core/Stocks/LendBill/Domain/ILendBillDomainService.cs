/*
 * Declares Save and Pass for a LendBillEntity, both returning a BillHandleResult.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Stocks.LendBill.Domain
{
    public interface ILendBillDomainService
    {
        BillHandleResult Save(LendBillEntity entity);

        BillHandleResult Pass(LendBillEntity entity);
    }
}

/*
 * Declares Save and Pass for a BorrowBillEntity, both returning a BillHandleResult.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Stocks.BorrowBill.Domain
{
    public interface IBorrowBillDomainService
    {
        BillHandleResult Save(BorrowBillEntity entity);

        BillHandleResult Pass(BorrowBillEntity entity);
    }
}

/*
 * Declares Save and Pass for a BorrowBackBillEntity, each returning a BillHandleResult; nothing is
 * loaded.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Stocks.BorrowBackBill.Domain
{
    public interface IBorrowBackBillDomainService
    {
        BillHandleResult Save(BorrowBackBillEntity entity);

        BillHandleResult Pass(BorrowBackBillEntity entity);

    }
}

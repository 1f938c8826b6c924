/*
 * Contract for saving and posting a borrow back bill. Both operations take the whole
 * BorrowBackBillEntity and return a BillHandleResult.
 */
using TelriDor.Web.CoreModules.Core.Stocks.BorrowBackBill.Domain;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Stocks.BorrowBackBill.Domain
{
    public interface IBorrowBackBillDomainService
    {
        //保存
        BillHandleResult Save(BorrowBackBillEntity entity);

        //过账
        BillHandleResult Pass(BorrowBackBillEntity entity);
    }
}

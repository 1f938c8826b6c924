/*
 * Contract for saving and posting a BorrowBillEntity, each operation returning a BillHandleResult.
 */
using TelriDor.Web.CoreModules.Core.Stocks.BorrowBill.Domain;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Stocks.BorrowBill.Domain
{
    public interface IBorrowBillDomainService
    {
        //保存
        BillHandleResult Save(BorrowBillEntity entity);

        //过账
        BillHandleResult Pass(BorrowBillEntity entity);
    }
}

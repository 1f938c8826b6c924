/*
 * Contract for saving and posting a LendBillEntity, each operation returning a BillHandleResult.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Core.Stocks.LendBill.Domain;

namespace TelriDor.Web.CoreModules.Core.Stocks.LendBill.Domain
{
    public interface ILendBillDomainService
    {
        //保存
        BillHandleResult Save(LendBillEntity entity);

        //过账
        BillHandleResult Pass(LendBillEntity entity);
    }
}

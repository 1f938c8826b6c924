/*
 * Contract for saving and posting a lend back bill. Both operations receive the complete
 * LendBackBillEntity and hand back a BillHandleResult to the caller.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Core.Stocks.LendBackBill.Domain;
using TelriDor.Web.CoreModules.Core.Stocks.LendBill.Domain;

namespace TelriDor.Web.CoreModules.Core.Stocks.LendBackBill.Domain
{
    public interface ILendBackBillDomainService
    {
        //保存
        BillHandleResult Save(LendBackBillEntity entity);

        //过账
        BillHandleResult Pass(LendBackBillEntity entity);
    }
}

/*
 * Declares Save and Pass for a LendBackBillEntity, each returning a BillHandleResult; nothing is
 * loaded.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Stocks.LendBackBill.Domain
{
    public interface ILendBackBillDomainService
    {
        BillHandleResult Save(LendBackBillEntity entity);

        BillHandleResult Pass(LendBackBillEntity entity);

    }
}

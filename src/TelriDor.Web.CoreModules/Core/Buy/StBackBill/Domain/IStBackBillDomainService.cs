/*
 * Domain contract with only Save and Pass for StBackBillEntity, each returning a BillHandleResult.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Buy.StBackBill.Domain
{
    public interface IStBackBillDomainService
    {
        BillHandleResult Save(StBackBillEntity entity);
        BillHandleResult Pass(StBackBillEntity entity);
    }
}

/*
 * Domain contract for charge-off bills: Save and Pass each take a ChargeOffBillEntity and return a
 * BillHandleResult, and LoadBill reads the output entity by id.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Arap.ChargeOffBill.Domain
{
    public interface IChargeOffBillDomainService
    {
        BillHandleResult Save(ChargeOffBillEntity entity);

        BillHandleResult Pass(ChargeOffBillEntity entity);
        ChargeOffBillOutputEntity LoadBill(long billNumberID);
    }
}

/*
 * Declares the charge-off bill operations: Save and Pass, each returning a BillHandleResult, and
 * LoadBill by ID.
 */
namespace TelriDor.Web.CoreModules.Core.Arap.ChargeOffBill.Domain
{
    using TelriDor.Web.Core.Billings;

    public interface IChargeOffBillDomainService
    {
        BillHandleResult Save(ChargeOffBillEntity entity);

        BillHandleResult Pass(ChargeOffBillEntity entity);

        ChargeOffBillOutputEntity LoadBill(long billNumberID);
    }
}

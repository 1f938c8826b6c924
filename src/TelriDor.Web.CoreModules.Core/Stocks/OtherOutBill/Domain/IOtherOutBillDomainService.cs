/*
 * Matches the OtherInBill service for OtherOutBillEntity: save and pass return BillHandleResult,
 * and LoadBill also takes a bill type.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Stocks.OtherOutBill.Domain
{
    public interface IOtherOutBillDomainService
    {
        BillHandleResult Save(OtherOutBillEntity entity);
        BillHandleResult Pass(OtherOutBillEntity entity);
        OtherOutBillOutputEntity LoadBill(long billNumberID, int billType);
    }
}

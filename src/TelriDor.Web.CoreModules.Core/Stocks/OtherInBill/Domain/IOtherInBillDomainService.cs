/*
 * Declares the save, pass and load operations for OtherInBillEntity; save and pass both report
 * through BillHandleResult.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Stocks.OtherInBill.Domain
{
    public interface IOtherInBillDomainService
    {
        BillHandleResult Save(OtherInBillEntity entity);
        BillHandleResult Pass(OtherInBillEntity entity);
        OtherInBillOutputEntity LoadBill(long billNumberID, int billType);
    }
}

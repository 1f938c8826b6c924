/*
 * Declares save, pass and load for OverFlowBillEntity; unlike the OtherInBill and OtherOutBill
 * services, LoadBill takes only the number ID.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Stocks.OverFlowBill.Domain
{
    public interface IOverFlowBillDomainService
    {
        BillHandleResult Save(OverFlowBillEntity entity);
        BillHandleResult Pass(OverFlowBillEntity entity);
        OverFlowBillOutputEntity LoadBill(long billNumberID);
    }
}

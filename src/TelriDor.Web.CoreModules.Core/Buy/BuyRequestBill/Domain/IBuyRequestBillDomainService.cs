/*
 * Declares one operation: saving a BuyRequestBillEntity, which returns a BillHandleResult.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyRequestBill.Domain
{
    public interface IBuyRequestBillDomainService
    {
        BillHandleResult Save(BuyRequestBillEntity entity);
   
    }
}

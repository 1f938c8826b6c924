/*
 * Declares saving a CombinationOrderBillEntity and loading one by number. LoadBill returns the
 * same entity type that Save accepts, with no separate output entity.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationOrderBill.Domain
{
    public interface ICombinationOrderBillDomainService
    {
        BillHandleResult Save(CombinationOrderBillEntity entity);

        CombinationOrderBillEntity LoadBill(long billNumberID);
    }
}

/*
 * Contract for combination order bills that covers save and load. LoadBill returns the same
 * CombinationOrderBillEntity type that Save accepts, so one shape serves both directions.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationOrderBill.Domain;

namespace TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationOrderBill.Domain
{
    public interface ICombinationOrderBillDomainService
    {
        // 保存
        BillHandleResult Save(CombinationOrderBillEntity entity);
        // 加载
        CombinationOrderBillEntity LoadBill(long billNumberID);
    }
}

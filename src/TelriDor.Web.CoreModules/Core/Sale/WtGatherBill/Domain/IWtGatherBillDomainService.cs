/*
 * Contract for saving and posting a WtGatherBillEntity. Both operations take the entity and return
 * a BillHandleResult.
 */
using TelriDor.Web.CoreModules.Core.Sale.WtGatherBill.Domain;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Sale.WtGatherBill.Domain
{
    public interface IWtGatherBillDomainService
    {
        //保存
        BillHandleResult Save(WtGatherBillEntity entity);

        //过账
        BillHandleResult Pass(WtGatherBillEntity entity);
    }
}

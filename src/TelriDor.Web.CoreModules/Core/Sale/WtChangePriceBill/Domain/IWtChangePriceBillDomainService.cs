/*
 * Contract for saving and posting a WtChangePriceBillEntity. Both operations take the whole entity
 * and return a BillHandleResult.
 */
using TelriDor.Web.CoreModules.Core.Sale.WtChangePriceBill.Domain;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Sale.WtChangePriceBill.Domain
{
    public interface IWtChangePriceBillDomainService
    {
        //保存
        BillHandleResult Save(WtChangePriceBillEntity entity);

        //过账
        BillHandleResult Pass(WtChangePriceBillEntity entity);
    }
}

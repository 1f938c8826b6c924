/*
 * Contract for saving and posting a WtBackBillEntity, each operation returning a BillHandleResult.
 */
using TelriDor.Web.CoreModules.Core.Sale.WtBackBill.Domain;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Sale.WtBackBill.Domain
{
    public interface IWtBackBillDomainService
    {
        //保存
        BillHandleResult Save(WtBackBillEntity entity);

        //过账
        BillHandleResult Pass(WtBackBillEntity entity);
    }
}

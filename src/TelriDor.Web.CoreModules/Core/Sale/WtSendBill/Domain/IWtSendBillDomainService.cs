/*
 * Contract for saving and posting a WtSendBillEntity, each operation returning a BillHandleResult.
 */
using TelriDor.Web.CoreModules.Core.Sale.WtSendBill.Domain;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Sale.WtSendBill.Domain
{
    public interface IWtSendBillDomainService
    {
        //保存
        BillHandleResult Save(WtSendBillEntity entity);

        //过账
        BillHandleResult Pass(WtSendBillEntity entity);
    }
}

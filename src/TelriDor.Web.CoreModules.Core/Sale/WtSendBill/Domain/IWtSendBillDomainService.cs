/*
 * Declares Save and Pass for a WtSendBillEntity, both returning a BillHandleResult.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Sale.WtSendBill.Domain
{
    public interface IWtSendBillDomainService
    {
        BillHandleResult Save(WtSendBillEntity entity);

        BillHandleResult Pass(WtSendBillEntity entity);
    }
}

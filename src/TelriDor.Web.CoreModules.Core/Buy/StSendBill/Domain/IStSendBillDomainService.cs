/*
 * Declares Save and Pass for a StSendBillEntity, both returning a BillHandleResult.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Buy.StSendBill.Domain
{
    public interface IStSendBillDomainService
    {
        BillHandleResult Save(StSendBillEntity entity);

        BillHandleResult Pass(StSendBillEntity entity);
    }
}

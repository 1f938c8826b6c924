/*
 * Domain contract with only Save and Pass for StSendBillEntity, each returning a BillHandleResult.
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

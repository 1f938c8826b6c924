/*
 * Declares Save and Pass over a WtGatherBillEntity, each returning a BillHandleResult.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Sale.WtGatherBill.Domain
{
    public interface IWtGatherBillDomainService
    {
        BillHandleResult Save(WtGatherBillEntity entity);

        BillHandleResult Pass(WtGatherBillEntity entity);
    }
}

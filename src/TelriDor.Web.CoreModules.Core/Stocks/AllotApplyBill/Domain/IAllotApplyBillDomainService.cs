/*
 * Declares Save and Pass for an AllotApplyBillEntity, each returning a BillHandleResult, and
 * LoadBill returning its output by number.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Stocks.AllotApplyBill.Domain
{
    public interface IAllotApplyBillDomainService
    {
        BillHandleResult Save(AllotApplyBillEntity entity);

        BillHandleResult Pass(AllotApplyBillEntity entity);

        AllotApplyBillOutputEntity LoadBill(long billNumberID);
    }
}

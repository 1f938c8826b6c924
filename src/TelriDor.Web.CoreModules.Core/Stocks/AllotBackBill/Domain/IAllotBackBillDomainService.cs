/*
 * Declares Save and Pass for an AllotBackBillEntity, each returning a BillHandleResult, and
 * LoadBill returning its output by number.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Stocks.AllotBackBill.Domain
{
    public interface IAllotBackBillDomainService
    {
        BillHandleResult Save(AllotBackBillEntity entity);

        BillHandleResult Pass(AllotBackBillEntity entity);

        AllotBackBillOutputEntity LoadBill(long billNumberID);
    }
}

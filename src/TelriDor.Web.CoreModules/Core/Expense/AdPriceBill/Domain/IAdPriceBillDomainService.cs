/*
 * Domain contract for ad price bills: Save and Pass return a BillHandleResult, and LoadBill reads
 * an AdPriceBillOutputEntity by id.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Expense.AdPriceBill.Domain
{
    public interface IAdPriceBillDomainService
    {
        BillHandleResult Save(AdPriceBillEntity entity);

        BillHandleResult Pass(AdPriceBillEntity entity);
        AdPriceBillOutputEntity LoadBill(long billNumberID);
    }
}

/*
 * Declares Save and Pass for an AdPriceBillEntity, both returning a BillHandleResult, plus
 * LoadBill, which returns an AdPriceBillOutputEntity by bill number.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Expense.AdPriceBill.Domain
{
    public interface IAdPriceBillDomainService
    {
        BillHandleResult Save(AdPriceBillEntity entity);

        BillHandleResult Pass(AdPriceBillEntity entity);

        AdPriceBillOutputEntity LoadBill(long billNumberID);
    }
}

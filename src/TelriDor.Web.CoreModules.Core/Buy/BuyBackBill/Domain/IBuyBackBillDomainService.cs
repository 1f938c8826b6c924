/*
 * Save and Pass take a BuyBackBillEntity and return a BillHandleResult; LoadBill returns the
 * output entity for a bill number.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyBackBill.Domain
{
    public interface IBuyBackBillDomainService
    {
        BillHandleResult Save(BuyBackBillEntity entity);

        BillHandleResult Pass(BuyBackBillEntity entity);

        BuyBackBillOutputEntity LoadBill(long billNumberID);
    }
}

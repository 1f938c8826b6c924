/*
 * Declares the retail-bill service: saving, passing and loading by number. It also covers
 * promotions: filtering them, saving pre-promotion data, reloading that data by its own number,
 * and deleting the stored history.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Sale.RetailBill.Domain
{
    public interface IRetailBillDomainService
    {
        BillHandleResult Save(RetailBillEntity entity);

        BillHandleResult Pass(RetailBillEntity entity);

        RetailBillOutputEntity LoadBill(long billNumberID);

        BillHandleResult DoPromoCheckFilter(RetailBillEntity entity);

        BillHandleResult SaveBeforePromoteData(RetailBillEntity entity);

        RetailBillOutputEntity LoadBeforePromoBill(long BeforePromoBillnumberID);

        void DoDeletePromoBillHis(long beforePromoBillnumberID);
    }
}

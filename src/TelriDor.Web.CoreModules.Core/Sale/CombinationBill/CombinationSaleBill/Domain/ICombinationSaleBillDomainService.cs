/*
 * Declares the combination sale-bill service: saving, passing and loading. It also covers
 * promotions: filtering them, storing the bill's pre-promotion data, reloading that data by its
 * own number, and deleting the stored history.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationSaleBill.Domain
{
    public interface ICombinationSaleBillDomainService
    {
        BillHandleResult Save(CombinationSaleBillEntity entity);

        BillHandleResult Pass(CombinationSaleBillEntity entity);

        CombinationSaleBillEntity LoadBill(long billNumberID);

        BillHandleResult DoPromoCheckFilter(CombinationSaleBillEntity entity);

        BillHandleResult SaveBeforePromoteData(CombinationSaleBillEntity entity);

        CombinationSaleBillEntity LoadBeforePromoBill(long BeforePromoBillnumberID);

        void DoDeletePromoBillHis(long beforePromoBillnumberID);
    }
}

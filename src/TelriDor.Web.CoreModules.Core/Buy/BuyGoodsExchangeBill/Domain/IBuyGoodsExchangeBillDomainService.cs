/*
 * Save and Pass take a BuyGoodsExchange_SaveBillEntity and return a BillHandleResult, while
 * LoadBill returns a separate BuyGoodsExchange_LoadBillEntity for a bill number.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyGoodsExchangeBill.Domain
{
    public interface IBuyGoodsExchangeBillDomainService
    {
        BillHandleResult Save(BuyGoodsExchange_SaveBillEntity entity);

        BillHandleResult Pass(BuyGoodsExchange_SaveBillEntity entity);

        BuyGoodsExchange_LoadBillEntity LoadBill(long billNumberID);
    }
}

/*
 * Contract for saving and posting a stock allot bill. Both operations take StockAllotBillEntity
 * and return a BillHandleResult.
 */
using TelriDor.Web.CoreModules.Core.Stocks.StockAllotBill.Domain;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Stocks.StockAllotBill.Domain
{
    public interface IStockAllotBillDomainService
    {
        //保存
        BillHandleResult Save(StockAllotBillEntity entity);

        //过账
        BillHandleResult Pass(StockAllotBillEntity entity);
    }
}

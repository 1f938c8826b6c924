/*
 * Contract for saving and posting a stock import bill. Both operations take the whole
 * StockImportBillEntity and return a BillHandleResult.
 */
using TelriDor.Web.CoreModules.Core.Stocks.StockImportBill.Domain;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Stocks.StockImportBill.Domain
{
    public interface IStockImportBillDomainService
    {
        //保存
        BillHandleResult Save(StockImportBillEntity entity);

        //过账
        BillHandleResult Pass(StockImportBillEntity entity);
    }
}

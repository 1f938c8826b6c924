/*
 * Contract for saving and posting a stock export bill. Both operations take the whole
 * StockExportBillEntity and return a BillHandleResult.
 */
using TelriDor.Web.CoreModules.Core.Stocks.StockExportBill.Domain;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Stocks.StockExportBill.Domain
{
    public interface IStockExportBillDomainService
    {
        //保存
        BillHandleResult Save(StockExportBillEntity entity);

        //过账
        BillHandleResult Pass(StockExportBillEntity entity);
    }
}

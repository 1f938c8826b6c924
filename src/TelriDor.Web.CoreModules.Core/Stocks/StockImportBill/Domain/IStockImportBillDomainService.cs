/*
 * Declares only save and pass for StockImportBillEntity, each returning a BillHandleResult, with
 * no load operation.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Stocks.StockImportBill.Domain
{
    public interface IStockImportBillDomainService
    {
        BillHandleResult Save(StockImportBillEntity entity);
        BillHandleResult Pass(StockImportBillEntity entity);
    }
}

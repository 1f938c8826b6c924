/*
 * Declares only save and pass for StockExportBillEntity, each returning a BillHandleResult, with
 * no load operation.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Stocks.StockExportBill.Domain
{
    public interface IStockExportBillDomainService
    {
        BillHandleResult Save(StockExportBillEntity entity);
        BillHandleResult Pass(StockExportBillEntity entity);
    }
}

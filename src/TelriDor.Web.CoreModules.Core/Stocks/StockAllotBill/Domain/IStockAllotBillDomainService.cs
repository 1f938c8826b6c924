/*
 * Declares only save and pass for StockAllotBillEntity, both returning BillHandleResult, with no
 * load operation.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Stocks.StockAllotBill.Domain
{
    public interface IStockAllotBillDomainService
    {
        BillHandleResult Save(StockAllotBillEntity entity);
        BillHandleResult Pass(StockAllotBillEntity entity);
    }
}

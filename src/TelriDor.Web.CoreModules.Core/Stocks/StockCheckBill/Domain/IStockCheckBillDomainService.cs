/*
 * Declares save, pass and load for StockCheckBillEntity; LoadBill takes only the number ID and
 * returns StockCheckBillOutputEntity.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Stocks.StockCheckBill.Domain
{
    public interface IStockCheckBillDomainService
    {
        BillHandleResult Save(StockCheckBillEntity entity);
        BillHandleResult Pass(StockCheckBillEntity entity);
        StockCheckBillOutputEntity LoadBill(long billNumberID);
    }
}

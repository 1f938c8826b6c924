/*
 * Minimal contract for stock allot bills: Save and Pass each take a StockAllotBillInput and return
 * a BillResultOutput, without the shared bill, license or auditing interfaces the other stock
 * services inherit.
 */
using TelriDor.Web.CoreModules.Application.Stocks.StockAllotBill.Dtos;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Application.Stocks.StockAllotBill
{
    public interface IStockAllotBillAppService
    {
        BillResultOutput Save(StockAllotBillInput input);
        BillResultOutput Pass(StockAllotBillInput input);
    }
}

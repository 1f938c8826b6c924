/*
 * Minimal contract for stock import bills: Save and Pass each take a StockImportBillInput and
 * return a BillResultOutput, with no inherited interfaces.
 */
using TelriDor.Web.CoreModules.Application.Stocks.StockImportBill.Dtos;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Application.Stocks.StockImportBill
{
    public interface IStockImportBillAppService
    {
        BillResultOutput Save(StockImportBillInput input);
        BillResultOutput Pass(StockImportBillInput input);
    }
}

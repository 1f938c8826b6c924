/*
 * Minimal contract for stock export bills: Save and Pass each take a StockExportBillInput and
 * return a BillResultOutput, with no inherited interfaces.
 */
using TelriDor.Web.CoreModules.Application.Stocks.StockExportBill.Dtos;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Application.Stocks.StockExportBill
{
    public interface IStockExportBillAppService
    {
        BillResultOutput Save(StockExportBillInput input);
        BillResultOutput Pass(StockExportBillInput input);
    }
}

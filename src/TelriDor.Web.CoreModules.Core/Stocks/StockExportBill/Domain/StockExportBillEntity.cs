/*
 * Stock-export bill entity; it declares no properties.
 */
namespace TelriDor.Web.CoreModules.Core.Stocks.StockExportBill.Domain
{
    public class StockExportBillEntity
    {
        public StockExportBillEntity()
        {
        }
    }
}

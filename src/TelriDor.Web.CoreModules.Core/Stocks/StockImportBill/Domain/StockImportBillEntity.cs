/*
 * Stock-import bill entity; it declares no properties.
 */
namespace TelriDor.Web.CoreModules.Core.Stocks.StockImportBill.Domain
{
    public class StockImportBillEntity
    {
        public StockImportBillEntity()
        {
        }
    }
}

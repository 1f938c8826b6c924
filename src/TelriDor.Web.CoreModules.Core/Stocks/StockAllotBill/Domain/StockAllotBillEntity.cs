/*
 * Declares the stock allot bill entity type, which has no members.
 */
namespace TelriDor.Web.CoreModules.Core.Stocks.StockAllotBill.Domain
{
    public class StockAllotBillEntity
    {
    }
}

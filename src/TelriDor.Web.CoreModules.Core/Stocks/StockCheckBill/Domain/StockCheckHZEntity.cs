/*
 * Declares an internal stock check entity type, which has no members.
 */
namespace TelriDor.Web.CoreModules.Core.Stocks.StockCheckBill.Domain
{
    internal class StockCheckHZEntity
    {
    }
}

namespace TelriDor.Web.CoreModules.Core.Stocks.StockAllotBill.Domain
{
    /// <summary>
    /// Stock transfer bill with no fields defined yet.
    /// </summary>
    public class StockAllotBillEntity
    {
    }
}

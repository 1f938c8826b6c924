namespace TelriDor.Web.CoreModules.Core.Stocks.StockImportBill.Validation
{
    /// <summary>
    /// The validator the bill's domain service holds (it has no checks of its own: the bill saves and posts its stock index alone)
    /// </summary>
    public interface IStockImportBillDomainValidator
    {
    }
}

namespace TelriDor.Web.CoreModules.Core.Stocks.StockImportBill.Validation
{
    /// <summary>
    /// The validator the bill's domain service holds (neither has a save or post yet)
    /// </summary>
    public interface IStockImportBillDomainValidator
    {
    }
}

using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Stocks.StockImportBill.Validation
{
    /// <summary>
    /// The validator the bill's domain service runs on save and on posting
    /// </summary>
    public interface IStockImportBillDomainValidator : IDomainValidator
    {
    }
}

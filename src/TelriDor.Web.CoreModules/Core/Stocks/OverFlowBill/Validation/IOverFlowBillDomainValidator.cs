using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Stocks.OverFlowBill.Validation
{
    /// <summary>
    /// The validator the bill's domain service runs on save and on posting
    /// </summary>
    public interface IOverFlowBillDomainValidator : IDomainValidator
    {
    }
}

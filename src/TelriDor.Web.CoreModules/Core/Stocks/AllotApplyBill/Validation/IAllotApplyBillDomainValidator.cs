using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Stocks.AllotApplyBill.Validation
{
    /// <summary>
    /// The validator the bill's domain service runs on save and on posting
    /// </summary>
    public interface IAllotApplyBillDomainValidator : IDomainValidator
    {
    }
}

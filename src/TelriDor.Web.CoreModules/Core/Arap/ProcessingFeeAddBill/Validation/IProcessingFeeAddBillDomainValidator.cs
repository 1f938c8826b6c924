using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Arap.ProcessingFeeAddBill.Validation
{
    /// <summary>
    /// The processing-fee add bill's domain checks (save and pass).
    /// </summary>
    public interface IProcessingFeeAddBillDomainValidator : IDomainValidator
    {
    }
}

using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Arap.ProcessingFeeReduceBill.Validation
{
    /// <summary>
    /// The processing-fee reduce bill's domain checks (save and pass).
    /// </summary>
    public interface IProcessingFeeReduceBillDomainValidator : IDomainValidator
    {
    }
}

using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Arap.PreSettleBill.Validation
{
    /// <summary>
    /// The advance receipt's domain checks (save and pass).
    /// </summary>
    public interface IPreSettleBillDomainValidator : IDomainValidator
    {
    }
}

/*
 * Gives the StChangePriceBill checks their own validator type; it adds nothing to
 * IDomainValidator.
 */
using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Buy.StChangePriceBill.Validation
{
    public interface IStChangePriceBillDomainValidator : IDomainValidator
    {
    }
}

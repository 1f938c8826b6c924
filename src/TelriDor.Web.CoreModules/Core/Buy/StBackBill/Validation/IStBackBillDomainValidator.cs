/*
 * Gives the StBackBill checks their own validator type; it adds nothing to IDomainValidator.
 */
using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Buy.StBackBill.Validation
{
    public interface IStBackBillDomainValidator : IDomainValidator
    {
    }
}

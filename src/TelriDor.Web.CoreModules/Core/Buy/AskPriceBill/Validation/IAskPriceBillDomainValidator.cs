/*
 * A marker interface adding nothing to IDomainValidator for ask-price bills.
 */
using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Buy.AskPriceBill.Validation
{
    public interface IAskPriceBillDomainValidator : IDomainValidator
    {
    }
}

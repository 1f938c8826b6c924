/*
 * Adds only VipValidation to the IDomainValidator checks for retail-back bills.
 */
using TelriDor.Web.CoreModules.Core.Common.Validation;

namespace TelriDor.Web.CoreModules.Core.Sale.RetailBackBill.Validation
{
    public interface IRetailBackBillDomainValidator : IDomainValidator
    {
        void VipValidation();
    }
}

/*
 * Extends IDomainValidator with one extra check, CheckGatheringBillReBalance, which takes no
 * arguments and returns nothing.
 */
using TelriDor.Web.CoreModules.Core.Common.Validation;


namespace TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Validation
{
    public interface IGatheringBillDomainValidator :IDomainValidator
    {
        void CheckGatheringBillReBalance();
    }
}

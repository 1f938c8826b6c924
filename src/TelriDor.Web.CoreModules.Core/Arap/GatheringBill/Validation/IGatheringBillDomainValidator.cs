/*
 * Extends the shared domain validator contract with one more gathering-bill check,
 * CheckGatheringBillReBalance.
 */
namespace TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Validation
{
    using TelriDor.Web.CoreModules.Core.Common.Validation;
    public interface IGatheringBillDomainValidator : IDomainValidator
    {
        void CheckGatheringBillReBalance();
    }
}

/*
 * One void, parameterless pre-save check, so no result can come back as a value.
 */
namespace TelriDor.Web.VipModules.Core.Billings.VipConsumeAdjustBill.Validation
{
    public interface IVipConsumeAdjustBillDomainValidator
    {
        void ValidationBeforeSave();
    }
}

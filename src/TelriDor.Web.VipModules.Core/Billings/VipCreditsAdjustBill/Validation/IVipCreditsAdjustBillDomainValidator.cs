/*
 * Has the same single void ValidationBeforeSave check as the consume-adjust validator.
 */
namespace TelriDor.Web.VipModules.Core.Billings.VipCreditsAdjustBill.Validation
{
    public interface IVipCreditsAdjustBillDomainValidator
    {
        void ValidationBeforeSave();
    }
}

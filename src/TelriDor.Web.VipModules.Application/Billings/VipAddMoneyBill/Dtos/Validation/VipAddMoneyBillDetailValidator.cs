/*
 * Declares an empty validator deriving from ValidatorBase that adds no rules of its own.
 */
using TelriDor.Web.FrameWorks.Runtime.Validation;
namespace TelriDor.Web.VipModules.Application.Billings.VipAddMoneyBill.Dtos.Validation
{
    public class VipAddMoneyBillDetailValidator : ValidatorBase
    {
    }
}

/*
 * Derives from ValidatorBase with an empty constructor, so it adds no rules or members of its own.
 */
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;

namespace TelriDor.Web.CoreModules.Application.Buy.StSendBill.Dtos.Validation
{
    public class StSendBillDetailValidator : ValidatorBase
    {
        public StSendBillDetailValidator()
        {
        }
    }
}

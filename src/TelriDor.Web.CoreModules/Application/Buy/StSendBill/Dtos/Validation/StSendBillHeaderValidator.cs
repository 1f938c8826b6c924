/*
 * Derives from ValidatorBase with an empty constructor and adds nothing of its own.
 */
using TelriDor.Web.FrameWorks.Runtime.Validation;

namespace TelriDor.Web.CoreModules.Application.Buy.StSendBill.Dtos.Validation
{
    public class StSendBillHeaderValidator : ValidatorBase
    {
        public StSendBillHeaderValidator()
        {
        }
    }
}

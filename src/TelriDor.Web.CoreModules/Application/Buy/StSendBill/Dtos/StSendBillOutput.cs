/*
 * Output type for this bill; it declares no members and its constructor does nothing.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.FrameWorks.Runtime.Validation;

namespace TelriDor.Web.CoreModules.Application.Buy.StSendBill.Dtos
{
    public class StSendBillOutput
    {
        public StSendBillOutput()
        {
        }
    }
}

/*
 * Carries a bill into Save and Pass; it adds no members to BillEntityDto.
 */
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.Application.Buy.StSendBill.Dtos
{
    public class StSendBillInput : BillEntityDto
    {
        public StSendBillInput()
        {

        }
    }
}

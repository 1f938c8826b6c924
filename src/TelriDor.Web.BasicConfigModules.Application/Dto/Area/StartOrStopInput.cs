/*
 * Start-or-stop request for areas, where all type ids travel in one string and IsStart is an int
 * flag.
 */
using TelriDor.Web.FrameWorks.Dtos;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Area
{
    public class StartOrStopInput : BillEntityDto
    {
        public string StartedOrStopedTypeIds { get; set; }

        public int IsStart { get; set; }
    }
}

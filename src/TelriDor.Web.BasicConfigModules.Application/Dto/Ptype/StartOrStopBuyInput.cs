/*
 * Request naming one record by integer id, together with an integer IsStop value and the
 * operator's integer EID.
 */
using TelriDor.Web.FrameWorks.Dtos;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Ptype
{
    public class StartOrStopBuyInput : BillEntityDto
    {
        public int StartedOrStopedBuyId { get; set; }

        public int IsStop { get; set; }

        public int OperatorEID { get; set; }
    }
}

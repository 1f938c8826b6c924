/*
 * Input read by QcItemStopOrStartValidator, which splits StartedOrStopedTypeIds on commas and
 * drops empty entries.
 */
using TelriDor.Web.FrameWorks.Dtos;


namespace TelriDor.Web.BasicConfigModules.Application.Dto.QcItem
{
    public class QcItemStartOrStopInput : BillEntityDto
    {
        public string StartedOrStopedTypeIds { get; set; }

        public int IsStart { get; set; }
    }
}

/*
 * Carries a start or stop request for employees; EtypeStopOrStartValidator splits the codes on
 * commas but does not read IsStart.
 */
using TelriDor.Web.FrameWorks.Dtos;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Etype
{
    public class StartOrStopInput : BillEntityDto
    {
        /// <summary>
        /// 启用/停用的职员顺穿，逗号分割
        /// </summary>
        public string StartedOrStopedTypeIds { get; set; }

        /// <summary>
        /// 0-停用 1-启用
        /// </summary>
        public int IsStart { get; set; }
    }
}

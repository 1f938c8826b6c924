/*
 * Carries a start or stop request for departments; DepartmentStopOrStartValidator splits the codes
 * on commas and checks them one at a time.
 */
using TelriDor.Web.FrameWorks.Dtos;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Department
{
    public class StartOrStopInput : BillEntityDto
    {
        /// <summary>
        /// 启用/停用的部门顺穿，逗号分割
        /// </summary>
        public string StartedOrStopedTypeIds { get; set; }

        /// <summary>
        /// 0-停用 1-启用
        /// </summary>
        public int IsStart { get; set; }
    }
}

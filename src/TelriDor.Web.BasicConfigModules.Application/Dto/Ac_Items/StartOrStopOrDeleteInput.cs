/*
 * Request to start or stop several items by type id; AtypeStopOrStartOrDeleteValidator checks it
 * first.
 */
using TelriDor.Web.BasicConfigModules.Application.Dto.Ac_Items.Validation;
using TelriDor.Web.BasicConfigModules.Application.Dto.Area.Validation;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Ac_Items
{
    /// <summary>
    /// 项目启用，停用
    /// </summary>
    [Validator(typeof(AtypeStopOrStartOrDeleteValidator))]
    public class StartOrStopOrDeleteInput: BillEntityDto
    {
        /// <summary>
        /// The validator loads one record for each id in this list.
        /// </summary>
        public List<string> StartedOrStopedTypeIds { get; set; }
        /// <summary>
        /// The validator compares this against 1 (start) and 0 (stop).
        /// </summary>
        public int IsStart { get; set; }

    }
}

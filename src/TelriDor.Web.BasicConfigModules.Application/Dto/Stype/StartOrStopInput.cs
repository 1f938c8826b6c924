/*
 * Carries a batch request to enable or disable branch records by type id;
 * StypeStopOrStartValidator rejects it when any listed branch is already in the requested state.
 */
using TelriDor.Web.BasicConfigModules.Application.Dto.Stype.Validation;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Stype
{
    [Validator(typeof(StypeStopOrStartValidator))]
    public class StartOrStopInput : BillEntityDto
    {

        /// <summary>
        /// 待启用或停用的分支机构typeids
        /// </summary>
        public List<string> StartedOrStopedTypeIds { get; set; }

        /// <summary>
        /// 0:停用 1:启用
        /// </summary>
        public int IsStart { get; set; }
    }
}

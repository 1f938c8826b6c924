/*
 * Bulk request naming records either by integer Ids or by string TypeIds; both lists stay null
 * unless a caller sets them.
 */
using System.Collections.Generic;
using Galbenia.AutoMappers;
using TelriDor.Web.BasicConfigModules.Domain.Model.Ptype;
using TelriDor.Web.FrameWorks.Dtos;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Ptype
{
    public class BatchHandleInput : BillEntityDto
    {
        public List<int> Ids { get; set; }

        public List<string> TypeIds { get; set; }
    }
}

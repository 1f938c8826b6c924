/*
 * Delete request checked by PtypeDeleteValidator, naming records by string TypeIds alongside a
 * delete time, a category flag and the requesting user's id.
 */
using Galbenia.AutoMappers;
using TelriDor.Web.BasicConfigModules.Application.Dto.Ptype.Validation;
using TelriDor.Web.BasicConfigModules.Domain.Model.Ptype;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Ptype
{
    [Validator(typeof(PtypeDeleteValidator))]
    public class DeletePtypeInput : BillEntityDto, IDeletion
    {
        public List<string> DeletedTypeIds { get; set; }
        /// <summary>
        /// Explicit implementation of IDeletion.DeletedIds: it can be reached only through an
        /// IDeletion reference, not as a public member of this class, and it is separate from
        /// DeletedTypeIds.
        /// </summary>
        List<int> IDeletion.DeletedIds { get; set; }
        public DateTime DeleteTime { get; set; }

        public bool IsDeleteCategory { get; set; }

        public string UserId { get; set; }

    }

}

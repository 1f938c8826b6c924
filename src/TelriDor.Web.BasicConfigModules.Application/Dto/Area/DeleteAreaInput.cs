/*
 * Request for deleting area records by their string type ids. The Validator attribute runs
 * AreaDeleteValidator, which looks up each id, and CreateMapTo maps the request onto DeleteEntity.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.BasicConfigModules.Application.Dto.Area.Validation;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Area
{
    [Galbenia.AutoMappers.CreateMapTo(typeof(DeleteEntity))]
    [Validator(typeof(AreaDeleteValidator))]
    public class DeleteAreaInput : BillEntityDto, IDeletion
    {
        public List<string> DeletedTypeIds { get; set; }

        public DateTime DeleteTime { get; set; }
        public bool IsDeleteCategory { get; set; }

        public string UserId { get; set; }
        /// <summary>
        /// Explicit IDeletion member, reachable only through that interface. The validator reads
        /// DeletedTypeIds, not this list.
        /// </summary>
        List<int> IDeletion.DeletedIds { get; set; }
    }
}

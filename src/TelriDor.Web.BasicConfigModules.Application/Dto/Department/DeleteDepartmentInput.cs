/*
 * Carries a department deletion request. The Validator attribute routes it to
 * DepartmentDeleteValidator, which looks up each entry of DeletedTypeIds by Typeid.
 */
using Galbenia.AutoMappers;
using TelriDor.Web.BasicConfigModules.Application.Dto.Department.Validation;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Department
{
    [CreateMapTo(typeof(DeleteEntity))]
    [Validator(typeof(DepartmentDeleteValidator))]
    public class DeleteDepartmentInput : BillEntityDto, IDeletion
    {
        public List<string> DeletedTypeIds { get; set; }

        public DateTime DeleteTime { get; set; }

        public bool IsDeleteCategory { get; set; }

        public string UserId { get; set; }

        /// <summary>
        /// This is an explicit interface member, so it is reachable only through an IDeletion
        /// reference; the shown validator reads DeletedTypeIds instead.
        /// </summary>
        List<int> IDeletion.DeletedIds { get; set; }
    }
}

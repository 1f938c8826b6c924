/*
 * Batch Btype delete request holding string type ids and validated by BtypeDeleteValidator. Unlike
 * DeleteAreaInput, it has no CreateMapTo attribute.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.BasicConfigModules.Application.Dto.Btype.BtypeValidator;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Btype
{
    [Validator(typeof(BtypeDeleteValidator))]
    public class DeleteBtypeInput : BillEntityDto, IDeletion
    {
        public List<string> DeletedTypeIds { get; set; }

        public DateTime DeleteTime { get; set; }
        public bool IsDeleteCategory { get; set; }

        public string UserId { get; set; }
        /// <summary>
        /// Explicit IDeletion member, reachable only through the interface.
        /// </summary>
        List<int> IDeletion.DeletedIds { get; set; }
    }
}

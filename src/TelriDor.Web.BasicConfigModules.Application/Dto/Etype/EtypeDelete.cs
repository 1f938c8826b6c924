/*
 * Carries an Etype deletion request and the per-item result sent back. The input maps to
 * DeleteEntity and is checked by EtypeDeleteValidator.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Galbenia.Web.Ajax;

using TelriDor.Web.BasicConfigModules.Domain.Model.Etype;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;


using Galbenia.AutoMappers;

using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.FrameWorks.Dtos;


using TelriDor.Web.BasicConfigModules.Application.Dto.Etype.Validation;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Etype
{
    [CreateMapTo(typeof(Domain.Model.Common.DeleteEntity))]
    [Validator(typeof(EtypeDeleteValidator))]
    public class DeleteEtypeInput : BillEntityDto, IDeletion
    {
        public List<string> DeletedTypeIds { get; set; }
        public DateTime DeleteTime { get; set; }
        public bool IsDeleteCategory { get; set; }
        public string UserId { get; set; }
      

        /// <summary>
        /// Explicit IDeletion member, so it can only be reached through an IDeletion reference. Its
        /// list is stored apart from DeletedTypeIds, and nothing here copies one into the other.
        /// </summary>
        List<int> IDeletion.DeletedIds { get; set; }
    }

    [EntityClass(LowerCaseKey = true)]
    public class DeleteEtypeOutput
    {

        public string Code { get; set; }
        public string Message { get; set; }
        public int Id { get; set; }

        public int Failed { get; set; }

        /// <summary>
        /// Builds a result row with failed defaulting to 0 and code to an empty string. For
        /// example, Result(5, "ok") gives Id 5, Failed 0 and Code "".
        /// </summary>
        public static DeleteEtypeOutput Result(int id, string message, int failed = 0, string code = "")
        {
            return new DeleteEtypeOutput()
            {
                Code = code,
                Id = id,
                Failed = failed,
                Message = message
            };
        }
    }
}

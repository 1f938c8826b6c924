/*
 * Cargo delete request and its response. DeleteCargoInput identifies records by int ids, unlike
 * the string type ids of the area and Btype deletes; it is mapped onto DeleteEntity and has no
 * validator attribute. DeleteCargoOutput reports the outcome through its Result factory.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.BasicConfigModules.Domain.Model;
using TelriDor.Web.FrameWorks.Dtos;
using AutoMapper;
using Galbenia.Web.Ajax;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Cargo
{
    [Galbenia.AutoMappers.CreateMapTo(typeof(DeleteEntity))]
    public class DeleteCargoInput : BillEntityDto, IDeletion
    {
        public List<int> Id { get; set; }
        public DateTime DeleteTime { get; set; }
        public bool IsDeleteCategory { get; set; }

        public string UserId { get; set; }
        /// <summary>
        /// Explicit IDeletion member, separate from the public Id list.
        /// </summary>
        List<int> IDeletion.DeletedIds { get; set; }

    }
    [EntityClass(LowerCaseKey = true)]
    public class DeleteCargoOutput
    {
        public string Code { get; set; }
        public string Message { get; set; }
        public int Id { get; set; }
        public int Failed { get; set; }

        /// <summary>
        /// failed defaults to 0 and code to an empty string.
        /// </summary>
        public static DeleteCargoOutput Result(int id, string message, int failed = 0, string code = "")
        {
            return new DeleteCargoOutput
            {
                Code = code,
                Id = id,
                Failed = failed,
                Message = message
            };
        }
    }
}

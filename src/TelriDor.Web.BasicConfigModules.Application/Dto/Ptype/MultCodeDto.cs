/*
 * Holds a set of codes for one UId, marking one of them as DefaultCode, together with a FullName.
 * SavePtypeInput carries these objects in its EntryCodes dictionary, keyed by string. CreateMapTo
 * names MultCodeEntity as the mapping target.
 */
using System.Collections.Generic;
using AutoMapper;
using Galbenia.AutoMappers;
using TelriDor.Web.BasicConfigModules.Application.Dto.Ptype.Validation;
using TelriDor.Web.BasicConfigModules.Domain.Model.Ptype;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Ptype
{
    [CreateMapTo(typeof(MultCodeEntity))]
    public class MultCodeDto : IDto
    {
        public int UId { get; set; }

        public List<string> Codes { get; set; }

        public string DefaultCode { get; set; }

        public string FullName { get; set; }


    }

}

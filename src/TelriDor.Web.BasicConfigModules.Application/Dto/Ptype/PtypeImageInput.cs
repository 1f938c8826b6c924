/*
 * Pairs a list of record ids with a single Url string; the list stays null unless a caller sets
 * it.
 */
using System.Collections.Generic;
using AutoMapper;
using Galbenia.AutoMappers;
using TelriDor.Web.BasicConfigModules.Application.Dto.Ptype.Validation;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Ptype
{
    public class PtypeImageInput: BillEntityDto
    {
        public List<int> ids { get; set; }

        public string Url { get; set; }

    }
}

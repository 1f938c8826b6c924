/*
 * Start-or-stop request checked by PtypeStopOrStartValidator. StartedOrStopedTypeIds carries every
 * id in one string, and IsStart is an int rather than a bool. The QC item counterpart splits its
 * same-named string on commas.
 */
using AutoMapper;
using Galbenia.AutoMappers;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.BasicConfigModules.Application.Dto.Ptype.Validation;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.Ptype;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using Galbenia.Web.Script;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Ptype
{
    [Validator(typeof(PtypeStopOrStartValidator))]
    public class StartOrStopInput : BillEntityDto
    {
        public string StartedOrStopedTypeIds { get; set; }

        public int IsStart { get; set; }
    }
}

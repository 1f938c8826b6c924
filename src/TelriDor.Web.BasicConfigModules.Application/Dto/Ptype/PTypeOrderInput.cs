/*
 * Pairs a record Id with a ShowOrder value. The class and both properties carry IgnoreValidation,
 * and CreateMapTo names PTypeOrderEntity as the mapping target.
 */
using AutoMapper;
using Galbenia.AutoMappers;
using TelriDor.Web.BasicConfigModules.Domain.Model.Ptype;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Ptype
{
    [CreateMapTo(typeof(PTypeOrderEntity))]
    [IgnoreValidation]
    public class PTypeOrderInput
    {
        [IgnoreValidation]
        public int Id { get; set; }
        [IgnoreValidation]
        public int ShowOrder { get; set; }


    }

}

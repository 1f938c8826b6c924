/*
 * Declares an internal class with no members of its own that derives from the class
 * IVipCardPointSettingAppService, so it inherits only that empty base.
 */
using AutoMapper;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.VipModules.Application.VipParameterSetting.Dtos;
using TelriDor.Web.VipModules.Core.VipParameterSetting.Domain;

namespace TelriDor.Web.VipModules.Application.VipCardPointSetting
{
    class VipCardPointSettingAppService : IVipCardPointSettingAppService
    {
    }
}

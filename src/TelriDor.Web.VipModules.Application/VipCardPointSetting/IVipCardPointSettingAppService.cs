/*
 * Declares an internal class with no members, named IVipCardPointSettingAppService, which
 * VipCardPointSettingAppService uses as its base class.
 */
using AutoMapper;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.VipModules.Application.VipParameterSetting.Dtos;
using TelriDor.Web.VipModules.Core.VipParameterSetting.Domain;

namespace TelriDor.Web.VipModules.Application.VipCardPointSetting
{
    class IVipCardPointSettingAppService
    {
    }
}

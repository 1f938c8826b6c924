/*
 * Declares the save of VIP parameter settings, which reports the outcome only as a boolean.
 */
using TelriDor.Web.VipModules.Application.VipParameterSetting.Dtos;

namespace TelriDor.Web.VipModules.Application.VipParameterSetting
{
    public interface IVipParameterSettingAppService
    {
        /// <summary>
        /// 保存会员参数设置
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        bool DoSave(VipParameterSettingDto dto);
    }
}

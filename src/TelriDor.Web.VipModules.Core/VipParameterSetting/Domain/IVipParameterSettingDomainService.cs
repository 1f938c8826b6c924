/*
 * Save takes the settings entity and reports its outcome only as a bool.
 */
namespace TelriDor.Web.VipModules.Core.VipParameterSetting.Domain
{
    public interface IVipParameterSettingDomainService
    {
        bool Save(VipParameterSettingEntity entity);
    }
}

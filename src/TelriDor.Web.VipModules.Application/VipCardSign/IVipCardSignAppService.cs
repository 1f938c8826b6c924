/*
 * Declares one operation that saves a VIP card and returns its result.
 */
using TelriDor.Web.VipModules.Application.VipCardSign.Dtos;

namespace TelriDor.Web.VipModules.Application.VipCardSign
{
    public interface IVipCardSignAppService
    {
        VipCardSaveOutput SaveVipCard(VipCardSaveInput vipcard);
    }
}

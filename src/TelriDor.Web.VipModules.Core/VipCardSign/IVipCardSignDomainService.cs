/*
 * SaveVipCard and SaveVipCardSignBatch take the same VipCardSaveEntity type and return
 * VipCardSaveOutEntity, so one input shape serves both.
 */
namespace TelriDor.Web.VipModules.Core.VipCardSign
{
    public interface IVipCardSignDomainService
    {
        TelriDor.Web.VipModules.Core.VipCardSign.Entity.VipCardSaveOutEntity SaveVipCard(TelriDor.Web.VipModules.Core.VipCardSign.Entity.VipCardSaveEntity vipcard);

        TelriDor.Web.VipModules.Core.VipCardSign.Entity.VipCardSaveOutEntity SaveVipCardSignBatch(TelriDor.Web.VipModules.Core.VipCardSign.Entity.VipCardSaveEntity data);
    }
}

/*
 * Internal contract: Save takes an AdvancedPriceSetDto and returns an int.
 */
using TelriDor.Web.BasicConfigModules.Base.PriceInfo.Dtos;

namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo.Service
{
    internal interface IAdvancedPriceSetService
    {
        int Save(AdvancedPriceSetDto dto);
    }
}

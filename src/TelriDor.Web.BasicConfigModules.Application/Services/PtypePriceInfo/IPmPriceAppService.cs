using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Application.Dto.PtypePriceInfo;

namespace TelriDor.Web.BasicConfigModules.Application.Services.PtypePriceInfo
{
    /// <summary>
    /// Service contract for product prices: batch save, plus saving product display information.
    /// </summary>
    public interface IPmPriceAppService
    {
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        bool Save(PmPriceBatchDto dto);

        /// <summary>
        /// 保存商品展示扩展信息
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        int SavePtypeInfo(SavePTypeInfoInput dto);
    }
}

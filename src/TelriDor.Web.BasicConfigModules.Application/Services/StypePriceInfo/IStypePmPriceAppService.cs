using System.Collections.Generic;
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Application.Dto.StypePriceInfo;

namespace TelriDor.Web.BasicConfigModules.Application.Services.StypePriceInfo
{
    /// <summary>
    /// Service contract for service type prices: save, import, delete, copy to other products,
    /// batch save and unit names.
    /// </summary>
    public interface IStypePmPriceAppService
    {
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        int SavePriceInfo(StypePmPriceInput dto);

        /// <summary>
        /// Takes a copy input, so the imported prices come from another source named in that input.
        /// </summary>
        int ImportPriceInfo(CopyStypePriceDto dto);

        /// <summary>
        /// 删除服务价格信息
        /// </summary>
        /// <param name="sid"></param>
        /// <returns></returns>
        int DeletePriceInfo(int sid);

        /// <summary>
        /// 复制到其他商品
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        int CopyPriceInfoToOther(CopyPriceToOtherDto dto);

        /// <summary>
        /// 批量保存
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        bool SaveBatchUpdata(StypePmPriceBatchDto dto);

        /// <summary>
        /// pid selects the product whose unit names are returned.
        /// </summary>
        IEnumerable<GetUnitsNameOutput> GetUnitsName(int pid);
    }
}

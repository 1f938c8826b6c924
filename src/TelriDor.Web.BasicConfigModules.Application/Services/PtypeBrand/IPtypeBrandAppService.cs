using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using TelriDor.Web.BasicConfigModules.Application.Dto.PtypeBrand;
using Galbenia.Web.Script;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Application.Services.PtypeBrand
{
    /// <summary>
    /// 商品品牌服务接口
    /// </summary>
    public interface IPtypeBrandAppService
    {
        /// <summary>
        /// 保存商品品牌
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        SavePtypeBrandOutPut SavePtypeBrand(SavePtypeBrandInPut dto);       
                
        /// <summary>
        /// One input carries both directions, enable and disable, for a brand.
        /// </summary>
        int StopOrStart(StartOrStopInput dto);

        /// <summary>
        /// 删除商品品牌
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        DeletePtypeBrandOutput DeletePtypeBrand(DeletePtypeBrandInPut dto);

        /// <summary>
        /// 获取自定义项
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        CustomValueDto GetCustomValueDto(int id);

        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        List<HashObject> DeleteAll(HashObjectList data);
    }
}

using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.PtypeBrand;
using TelriDor.Web.BasicConfigModules.Domain.Model.Ptype;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Domain.Services.PtypeBrand
{
    /// <summary>
    /// 商品品牌业务
    /// </summary>
    public interface IPtypeBrandDomainService
    {
        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="entity">实体</param>
        /// <returns></returns>
        int AddPtypeBrand(TB_Bas_Brand_Entity entity);

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="entity">实体</param>
        /// <returns></returns>
        int UpdatePtypeBrand(TB_Bas_Brand_Entity entity);

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="entites">实体</param>
        /// <returns></returns>
        int Delete(List<DeleteEntity> entites);

        /// <summary>
        /// 商品品牌级次
        /// </summary>
        /// <param name="id">自定义级次</param>
        /// <returns></returns>
        CustomValueEntity GetCustomValueDto(int id);

        /// <summary>
        /// 停用启用
        /// </summary>
        /// <param name="entites">实体</param>
        /// <returns></returns>
        int StopOrStop(List<StartOrStopEntity> entites);

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="data">批量删除的信息</param>
        /// <returns></returns>
        List<Galbenia.Web.Script.HashObject> DeleteAll(Galbenia.Web.Script.HashObjectList data);
    }
}

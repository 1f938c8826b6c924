using TelriDor.Web.BasicConfigModules.Domain.Model.Area;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using Galbenia.Web.Script;

using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Domain.Services.Area
{
    /// <summary>
    /// 地区档案领域服务 接口
    /// </summary>
    public interface IAreaDomainService
    {
        /// <summary>
        /// 增加地区档案
        /// </summary>
        /// <param name="entity">待增加的地区档案数据</param>
        /// <returns></returns>
        int AddArea(TB_Bas_AreaType_Entity entity);
        /// <summary>
        /// 更新地区档案
        /// </summary>
        /// <param name="entity">待更新的地区档案数据</param>
        /// <returns></returns>
        int UpdateArea(TB_Bas_AreaType_Entity entity);
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="entites">待设置的地区档案数据</param>
        /// <returns>1：删除成功,0：删除失败</returns>
        int Delete(List<DeleteEntity> entites);
        /// <summary>
        /// 设置地区档案点启用停用
        /// </summary>
        /// <param name="entites">待设置的地区档案数据</param>
        /// <returns>1：启用,2：停用</returns>
        int StopOrStop(List<StartOrStopEntity> entites);
        /// <summary>
        /// 获取自定义列值
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        CustomValueEntity GetCustomValueDto(int id);
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="list">待删除的地区档案数据</param>
        /// <returns></returns>
        List<HashObject> DeleteAll(HashObjectList list);
    }
}

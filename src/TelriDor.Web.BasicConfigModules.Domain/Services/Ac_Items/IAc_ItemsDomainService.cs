using TelriDor.Web.BasicConfigModules.Domain.Model.Ac_Items;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using Galbenia.Web.Script;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Domain.Services.Ac_Items
{ 
    /// <summary>
    /// 核算项目领域服务 接口
    /// </summary> 
    public interface IAc_ItemsDomainService
    {
        /// <summary>
        /// 保存核算项目
        /// </summary>
        /// <param name="entity">待保存的核算项目数据</param>
        /// <returns></returns>
        int SaveAcItems(SaveAcItemsEntity entity);
        /// <summary>
        /// 设置核算项目点启用停用
        /// </summary>
        /// <param name="entites">待设置的核算项目数据</param>
        /// <returns>1：启用,2：停用</returns>
        int StopOrStopOrDelete(List<StartOrStopEntity> entites);
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="list">待删除的核算项目数据</param>
        /// <returns></returns>
        List<HashObject> DeleteAll(HashObjectList list);
       
    }
}

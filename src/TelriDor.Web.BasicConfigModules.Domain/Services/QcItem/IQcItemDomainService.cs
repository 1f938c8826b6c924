using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.QcItem;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Domain.Services.QcItem
{
    /// <summary>
    /// 质检项目业务
    /// </summary>
    public interface IQcItemDomainService
    {
        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="entity">质检项目实体</param>
        /// <returns></returns>
        int AddQcItem(TB_Bas_QcItem_Entity entity);

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="entity">质检项目实体</param>
        /// <returns></returns>
        int UpdateQcItem(TB_Bas_QcItem_Entity entity);

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="entites">质检项目实体</param>
        /// <returns></returns>
        int Delete(List<DeleteEntity> entites);

        /// <summary>
        ///  停用启用
        /// </summary>
        /// <param name="entites">实体</param>
        /// <returns></returns>
        int StopOrStop(List<StartOrStopEntity> entites);

        /// <summary>
        /// 质检项目级次
        /// </summary>
        /// <param name="id">自定义级次</param>
        /// <returns></returns>
        CustomValueEntity GetCustomValueDto(int id);

        /// <summary>
        /// 父ID 的自定义级次
        /// </summary>
        /// <param name="field">自定义级次</param>
        /// <returns></returns>
        string GetCustomValueData(string field);

        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="list">需要删除的质检项目数</param>
        /// <returns></returns>
        List<Galbenia.Web.Script.HashObject> DeleteAll(Galbenia.Web.Script.HashObjectList list);

        /// <summary>
        /// 批量修改
        /// </summary>
        /// <param name="entity">质检项目批量修改实体</param>
        void BatchModify(BatchModifyEntity entity);
        /// <summary>
        /// 删除一条
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        Galbenia.Web.Script.HashObject DeleteSingle(DeleteEntity item);
    }
}

/*
 * Repository over TB_Bas_QcItem_Entity. It adds custom column value insert and update by the id
 * passed as ARID, BatchModify, SaveImanges for a whole entity, and SaveFiles linking a baseGuid
 * string to an id.
 */
using TelriDor.Web.BasicConfigModules.Domain.IRepositories;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.QcItem;

namespace TelriDor.Web.BasicConfigModules.Domain.Repositories.QcItem
{ 
    /// <summary>
    /// 质检项目数据仓储接口
    /// </summary>
    public interface IQcItemRepository : IRepository<TB_Bas_QcItem_Entity>
    {
        void InsertCustomValue(CustomValueEntity customValueEntity, int ARID);
        void UpdateCustomValue(CustomValueEntity customValueEntity, int ARID);
        void BatchModify(BatchModifyEntity id);
        void SaveImanges(TB_Bas_QcItem_Entity entity);
        void SaveFiles(string baseGuid, int id);
    }
}

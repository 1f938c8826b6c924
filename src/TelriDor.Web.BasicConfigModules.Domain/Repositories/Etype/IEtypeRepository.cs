/*
 * Repository over TB_Bas_Employee_Entity that adds inserting and updating custom column values for
 * the eid given, and SaveImanges, which takes the whole entity.
 */
using TelriDor.Web.BasicConfigModules.Domain.IRepositories;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.Etype;

namespace TelriDor.Web.BasicConfigModules.Domain.Repositories.Etype
{ 
    /// <summary>
    /// 经手人类型库数据仓储接口
    /// </summary>
    public interface IEtypeRepository : IRepository<TB_Bas_Employee_Entity>
    {
        void InsertCustomValue(CustomValueEntity customValueEntity, int eid);
        void UpdateCustomValue(CustomValueEntity customValueEntity, int eid);
        void SaveImanges(TB_Bas_Employee_Entity dto);
    }
}

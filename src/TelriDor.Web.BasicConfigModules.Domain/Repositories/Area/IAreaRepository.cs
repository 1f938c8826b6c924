/*
 * Area repository over TB_Bas_AreaType_Entity; beyond the generic operations it inserts and
 * updates custom column values for the area whose id is passed as ARID.
 */
using TelriDor.Web.BasicConfigModules.Domain.IRepositories;
using TelriDor.Web.BasicConfigModules.Domain.Model.Area;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;


namespace TelriDor.Web.BasicConfigModules.Domain.Repositories.Area
{
    /// <summary>
    /// 地区档案数据仓储接口
    /// </summary>
    public interface IAreaRepository : IRepository<TB_Bas_AreaType_Entity>
    {
        void InsertCustomValue(CustomValueEntity customValueEntity, int ARID);
        void UpdateCustomValue(CustomValueEntity customValueEntity, int ARID);
            
    }
}

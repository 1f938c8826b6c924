/*
 * Department repository over TB_Bas_Department_Entity; besides the generic operations it inserts
 * and updates custom column values for the department given by DID.
 */
using TelriDor.Web.BasicConfigModules.Domain.IRepositories;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.Department;


namespace TelriDor.Web.BasicConfigModules.Domain.Repositories.Department
{
    /// <summary>
    /// 部门数据仓储接口
    /// </summary>
    public interface IDepartmentRepository : IRepository<TB_Bas_Department_Entity>
    {
        void InsertCustomValue(CustomValueEntity customValueEntity, int DID);
        void UpdateCustomValue(CustomValueEntity customValueEntity, int DID);
}
}

/*
 * Repository over CargoTypeEntity that adds inserting and updating custom column values, keyed by
 * the record id passed in KID or kID.
 */
using TelriDor.Web.BasicConfigModules.Domain.IRepositories;
using TelriDor.Web.BasicConfigModules.Domain.Model.Cargo;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;

namespace TelriDor.Web.BasicConfigModules.Domain.Repositories.Cargo
{ 
    /// <summary>
    /// 货币类型数据仓储接口
    /// </summary>
    public interface ICargoRepository : IRepository<CargoTypeEntity>
    {
        void InsertCustomValue(CustomValueEntity customValueEntity, int KID);
        void UpdateCustomValue(CustomValueEntity customValueEntity, int kID);
    }
}

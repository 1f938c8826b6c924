/*
 * Repository over TB_Bas_Stype_Entity that adds inserting and updating custom column values for
 * the record whose id is passed as SID.
 */
using TelriDor.Web.BasicConfigModules.Domain.IRepositories;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.Stype;


namespace TelriDor.Web.BasicConfigModules.Domain.Repositories.Stype
{
    /// <summary>
    /// 店铺数据仓储接口
    /// </summary>
    public interface IStypeRepository : IRepository<TB_Bas_Stype_Entity>
    {
        void InsertCustomValue(CustomValueEntity customValueEntity, int SID);
        void UpdateCustomValue(CustomValueEntity customValueEntity, int SID);    }
}

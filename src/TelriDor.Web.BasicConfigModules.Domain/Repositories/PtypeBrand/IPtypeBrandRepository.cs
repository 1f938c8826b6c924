/*
 * Brand repository over TB_Bas_Brand_Entity that adds inserting and updating custom column values
 * for the BrandID given, and SaveImanges for the whole entity.
 */
using TelriDor.Web.BasicConfigModules.Domain.IRepositories;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.BasicConfigModules.Domain.Model.PtypeBrand;


namespace TelriDor.Web.BasicConfigModules.Domain.Repositories.PtypeBrand
{
    /// <summary>
    /// 品牌数据仓储接口
    /// </summary>
    public interface IPtypeBrandRepository : IRepository<TB_Bas_Brand_Entity>
    {
        void InsertCustomValue(CustomValueEntity customData, int BrandID);
        void UpdateCustomValue(CustomValueEntity customValueEntity, int BrandID);
       
        void SaveImanges(TB_Bas_Brand_Entity entity);
    }
}

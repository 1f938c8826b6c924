using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.Model.PtypeCategory;
using TelriDor.Web.BasicConfigModules.Domain.Model.Ptype;

namespace TelriDor.Web.BasicConfigModules.Domain.Services.PtypeCategory
{
    /// <summary>
    /// 商品类别业务
    /// </summary>
    public interface IPtypeCategoryDomainService
    {
        /// <summary>
        /// 保存到数据库中
        /// </summary>
        /// <param name="entity">商品类别实体</param>
        void DoSave(PtypeCategoryEntity entity);
    }
}

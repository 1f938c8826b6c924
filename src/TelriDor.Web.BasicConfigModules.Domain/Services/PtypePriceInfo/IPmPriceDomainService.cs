using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.Model.PtypePriceInfo;
using TelriDor.Web.BasicConfigModules.Domain.Model.Ptype;

namespace TelriDor.Web.BasicConfigModules.Domain.Services.PtypePriceInfo
{
    /// <summary>
    /// 商品价格服务
    /// </summary>
    public interface IPmPriceDomainService
    {
        /// <summary>
        /// 保存价格方案
        /// </summary>
        /// <param name="entity">价格方案实体</param>
        /// <returns></returns>
        bool Save(PmPriceBatchEntity entity);

        /// <summary>
        /// 新增价格方案 和商品 信息
        /// </summary>
        /// <param name="entity">实体</param>
        /// <returns></returns>
        int SavePtypeInfo(SavePtypeInfoEntity entity);
    }
}

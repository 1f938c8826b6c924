using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Domain.Model.StypePriceInfo;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Domain.Services.StypePriceInfo
{
    /// <summary>
    /// 商品 类别价格管理
    /// </summary>
    public interface IStypePmPriceDomainService
    {
        /// <summary>
        /// 保存价格信息
        /// </summary>
        /// <param name="entity">价格信息</param>
        /// <returns></returns>
        int SavePriceInfo(TB_Bas_PType_STypePrice_Entity entity);

        /// <summary>
        /// 导入价格信息
        /// </summary>
        /// <param name="entity">价格信息</param>
        /// <returns></returns>
        int ImportPriceInfo(CopyStypePriceEntity entity);

        /// <summary>
        /// 复制价格信息到其他商品
        /// </summary>
        /// <param name="entity">价格信息</param>
        /// <returns></returns>
        int CopyPriceInfoToOther(CopyPriceToOtherEntity entity);

        /// <summary>
        /// 批量修改
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        bool SaveBatchUpdata(StypePmPriceBatchEntity entity);

        /// <summary>
        /// 获取单位信息
        /// </summary>
        /// <param name="pid">商品ID</param>
        /// <returns></returns>
        IEnumerable<UnitsNameEntity> GetUnitsName(int pid);

        /// <summary>
        /// 删除商品价格
        /// </summary>
        /// <param name="sid"></param>
        /// <returns></returns>
        int DeletePriceInfo(int sid);
    }
}

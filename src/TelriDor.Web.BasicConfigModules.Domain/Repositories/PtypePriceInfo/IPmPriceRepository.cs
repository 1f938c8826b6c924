/*
 * Standalone price repository: Save takes a PmPriceBatchEntity and returns a bool, and
 * SavePtypeInfo returns an int.
 */
using TelriDor.Web.BasicConfigModules.Domain.Model.PtypePriceInfo;


namespace TelriDor.Web.BasicConfigModules.Domain.Repositories.PtypePriceInfo
{
    /// <summary>
    ///  价格档案数据点批量修改数据仓储接口
    /// </summary>
    public interface IPmPriceRepository
    {
        bool Save(PmPriceBatchEntity data);
        int SavePtypeInfo(SavePtypeInfoEntity entity);
    }
}

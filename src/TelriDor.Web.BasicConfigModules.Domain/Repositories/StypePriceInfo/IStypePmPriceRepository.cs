/*
 * Declared with no access modifier, so it is internal to its assembly; it imports and copies price
 * info, batch-saves updates, and lists unit names for a pid.
 */
using TelriDor.Web.BasicConfigModules.Domain.Model.StypePriceInfo;
using System.Collections.Generic;


namespace TelriDor.Web.BasicConfigModules.Domain.Repositories.StypePriceInfo
{
    /// <summary>
    ///  价格档案数据点批量修改数据仓储接口
    /// </summary>
     interface IStypePmPriceRepository
    {
        int ImportPriceInfo(CopyStypePriceEntity entity);
        int CopyPriceInfoToOther(CopyPriceToOtherEntity entity);
        bool SaveBatchUpdata(StypePmPriceBatchEntity entity);
        IEnumerable<UnitsNameEntity> GetUnitsName(int pid);
    }
}

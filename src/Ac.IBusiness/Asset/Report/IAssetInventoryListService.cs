/*
 * Contract for listing asset inventory rows and deleting them by id; here deletion returns only a
 * bool in ObjResult.
 */
using Ac.Model;
using Ac.Model.Asset;
using Ac.Model.Asset.Report;
using Ac.Model.QueryParams.Asset;
using System.Collections.Generic;

namespace Ac.IBusiness.Asset.Report
{
    /// <summary>
    /// 资产盘点列表Service
    /// </summary>
    public interface IAssetInventoryListService
    {
        List<AssetInventoryListDto> GetList(AssetListQueryParams par);

        ObjResult<bool> Delete(long[] ids);
    }
}

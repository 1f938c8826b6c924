/*
 * Contract for querying asset entry cards and deleting them by id, with deletion reporting a list
 * of strings.
 */
using Ac.Model.Asset;
using Ac.Model.QueryParams.Asset;
using Ac.Model;
using System.Collections.Generic;

namespace Ac.IBusiness.Asset.Report
{
    /// <summary>
    /// 资产登记卡查询Service
    /// </summary>
    public interface IAssetEntryListService
    {
        List<Ac_Bill_Asset_Entry_Index_Dto> GetList(AssetEntryListQueryParams par);

        ObjResult<List<string>> Delete(long[] ids);
    }
}

/*
 * Contract for querying asset decrease bills and deleting them by id; deletion reports a list of
 * strings rather than a single flag.
 */
using Ac.Model;
using Ac.Model.Asset;
using Tallenex.Model.Asset;
using Ac.Model.QueryParams.Asset;
using System.Collections.Generic;

namespace Ac.IBusiness.Asset.Report
{
    /// <summary>
    /// 资产清理表查询Service
    /// </summary>
    public interface IAssetDecreaseListService
    {
        List<Ac_Bill_Asset_Decrease_Index_Dto> GetList(AssetDecreaseListQueryParams par);

        ObjResult<List<string>> Delete(long[] ids);
    }
}

/*
 * Contract that lists initial asset index rows matching the asset list query parameters.
 */
using Ac.Model.Asset;
using Tallenex.Model.Asset;
using Ac.Model.QueryParams.Asset;
using System.Collections.Generic;

namespace Ac.IBusiness.Asset.Basic
{
    public interface IAssetInitListService
    {
        List<Ac_Bas_Asset_Index_Dto> GetList(AssetListQueryParams par);
    }
}

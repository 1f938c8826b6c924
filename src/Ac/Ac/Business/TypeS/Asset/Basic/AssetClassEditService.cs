/*
 * Declares an asset class edit service that implements IAssetClassEditService and adds no members
 * of its own.
 */
using Ac.IBusiness.Asset.Basic;
using Ac.Model.Asset;
using Ac.Model.QueryParams.Asset;
using SqlSugar;
using Ac.Business.TypeS.Extension;

namespace Ac.Business.TypeS.Asset.Basic
{
    public class AssetClassEditService : IAssetClassEditService
    {

    }
}

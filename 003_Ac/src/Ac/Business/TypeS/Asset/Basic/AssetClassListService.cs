using Ac.Business.Core.Extension;
using Ac.IBusiness.Asset.Basic;
using Ac.Model.Asset;
using Ac.Model.QueryParams.Asset;

namespace Ac.Business.TypeS.Asset.Basic
{
    /// <summary>
    /// Declares no members beyond those of IAssetClassListService.
    /// </summary>
    public class AssetClassListService : IAssetClassListService
    {
    }
}

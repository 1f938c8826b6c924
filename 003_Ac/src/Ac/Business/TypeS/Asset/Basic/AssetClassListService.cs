using Ac.Business.Core.Extension;
using Ac.IBusiness.Asset.Basic;
using Ac.Model.Asset;
using Ac.Model.QueryParams.Asset;
using S3.Extension;
using S3.Model.S3.Enum;

namespace Ac.Business.TypeS.Asset.Basic
{
    /// <summary>
    /// Declares no members beyond those of IAssetClassListService.
    /// </summary>
    public class AssetClassListService : IAssetClassListService
    {
    }
}

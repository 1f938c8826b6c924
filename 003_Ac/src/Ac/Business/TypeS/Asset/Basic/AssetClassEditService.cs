using Ac.IBusiness.Asset.Basic;
using Ac.Model.Asset;
using Ac.Model.Enum.S3.BaseInfo;
using Ac.Model.QueryParams.Asset;
using S3.Extension;
using S3.Model.S3.BaseInfo;
using SqlSugar;
using Ac.Business.TypeS.Extension;

namespace Ac.Business.TypeS.Asset.Basic
{
    /// <summary>
    /// Implements IAssetClassEditService but adds no members of its own.
    /// </summary>
    public class AssetClassEditService : IAssetClassEditService
    {

    }
}

namespace Ac.IBusiness.Asset.Basic
{
    /// <summary>
    /// Service behind the asset class edit page; AssetClassEditService implements it.
    /// </summary>
    public interface IAssetClassEditService
    {
    }
}

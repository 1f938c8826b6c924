/*
 * Base for depreciation algorithms, each of which writes its results onto the given asset.
 */
namespace Tallenex.Business.Tools.Asset
{
    /// <summary>
    /// 折旧算法
    /// </summary>
    public abstract class DepreciationAlgorithmStrategy
    {
        public abstract void Compute(Model.Asset.Ac_Bas_Asset_Index_Dto par);
    }
}

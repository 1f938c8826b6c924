/*
 * Entry point for depreciation: builds a context that picks an algorithm from the asset's
 * depreciation type and runs it, writing results onto the asset.
 */
using Ac.IBusiness.Tools.Asset;

namespace Tallenex.Business.Tools.Asset
{
    /// <summary>
    /// 折旧算法 计算入口
    /// </summary>
    public class DepreciationAlgorithm : IDepreciationAlgorithm
    {
        public void ExecuteCompute(Tallenex.Model.Asset.Ac_Bas_Asset_Index_Dto par)
        {
            DepreciationAlgorithmContext context = new DepreciationAlgorithmContext(par);
            context.ExecuteCompute();
        }
    }
}

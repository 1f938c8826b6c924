/*
 * Work-volume depreciation strategy; Compute always throws, so it never writes a result.
 */
using System;

namespace Tallenex.Business.Tools.Asset
{
    /// <summary>
    /// 工作量计提折旧算法
    /// </summary>
    public class DepreciationProduction : DepreciationAlgorithmStrategy
    {
        public override void Compute(Model.Asset.Ac_Bas_Asset_Index_Dto par)
        {
            throw new Exception("不支持的折旧算法");
        }
    }
}

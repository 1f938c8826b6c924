/*
 * Chooses a depreciation strategy once, in the constructor, from the asset's DepreciationType, and
 * keeps it with the asset so ExecuteCompute can run it later. Only Average, Average2 and SumOfYear
 * get a strategy. Every other type, including Production, DoubleDecliningBalance and the default
 * case, throws, so an unsupported type fails when the context is built, before any computation.
 */
using System;

namespace Tallenex.Business.Tools.Asset
{
    /// <summary>
    /// 折旧算法 上下文
    /// </summary>
    public class DepreciationAlgorithmContext
    {
        private DepreciationAlgorithmStrategy service;

        private Tallenex.Model.Asset.Ac_Bas_Asset_Index_Dto par;

        public DepreciationAlgorithmContext(Tallenex.Model.Asset.Ac_Bas_Asset_Index_Dto par)
        {
            this.par = par;
            switch (par.DepreciationType)
            {
                case Ac.Model.Enum.Asset.DepreciationType.NoDepreciation:
                case Ac.Model.Enum.Asset.DepreciationType.None:
                case Ac.Model.Enum.Asset.DepreciationType.ManualDepreciation:
                    throw new Exception("不支持的折旧算法");
                case Ac.Model.Enum.Asset.DepreciationType.Average:
                    service = new DepreciationAverage();
                    break;
                case Ac.Model.Enum.Asset.DepreciationType.Average2:
                    service = new DepreciationAverageTwo();
                    break;
                case Ac.Model.Enum.Asset.DepreciationType.Production:
                    throw new Exception("详见计提折旧算法");
                case Ac.Model.Enum.Asset.DepreciationType.DoubleDecliningBalance:
                    throw new Exception("详见计提折旧算法");
                case Ac.Model.Enum.Asset.DepreciationType.SumOfYear:
                    service = new DepreciationSumOfYear();
                    break;
                default:
                    throw new Exception("不支持的折旧算法");
            }
        }

        /// <summary>
        /// The constructor either sets service or throws, so service is never null here; the
        /// strategy writes its results into par in place.
        /// </summary>
        public void ExecuteCompute()
        {
            service.Compute(par);
        }

    }
}

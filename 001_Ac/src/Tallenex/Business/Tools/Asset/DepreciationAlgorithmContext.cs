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

        /// <summary>
        /// Picks the strategy once, from par.DepreciationType. No-depreciation, quarterly, yearly,
        /// equal-life-quantity and double-declining-balance types, and any value not listed, throw
        /// at this point. So ExecuteCompute only runs with a strategy assigned.
        /// </summary>
        public DepreciationAlgorithmContext(Tallenex.Model.Asset.Ac_Bas_Asset_Index_Dto par)
        {
            this.par = par;
            switch (par.DepreciationType)
            {
                case Model.Enum.Asset.DepreciationType.NoDepreciation:
                case Model.Enum.Asset.DepreciationType.ByQuarterCalculation:
                case Model.Enum.Asset.DepreciationType.ByYearCalculation:
                    throw new Exception("不支持的折旧算法");
                case Model.Enum.Asset.DepreciationType.AverageLife:
                    service = new DepreciationAverage();
                    break;
                case Model.Enum.Asset.DepreciationType.ByLifeCalculation:
                    service = new DepreciationAverageTwo();
                    break;
                case Model.Enum.Asset.DepreciationType.EqualLifeQuantity:
                    throw new Exception("详见计提折旧算法");
                case Model.Enum.Asset.DepreciationType.DoubleDeclineBalance:
                    throw new Exception("详见计提折旧算法");
                case Model.Enum.Asset.DepreciationType.SummationYears:
                    service = new DepreciationProduction();
                    break;
                default:
                    throw new Exception("不支持的折旧算法");
            }
        }

        public void ExecuteCompute()
        {
            // The strategy writes its results (MonthlyDepTotal, MonthlyDepRate and so on) back
            // onto par rather than returning them.
            service.Compute(par);
        }

    }
}

/*
 * Computes the monthly depreciation rate from the residual rate and usage months, then the amount
 * from original value less impairments; non-positive usage months set both to 0.
 */
namespace Tallenex.Business.Tools.Asset
{
    /// <summary>
    /// 依据使用年限核算：月折旧率 = (1 - 净残值率%) / 预估使用月份；月折旧额 = (原值 - 减值准备) * 月折旧率
    /// </summary>
    public class DepreciationAverageTwo : DepreciationAlgorithmStrategy
    {
        public override void Compute(Model.Asset.Ac_Bas_Asset_Index_Dto par)
        {
            if (par.UsageMonth > 0)
            {
                par.MonthlyDepRate = ((1 - par.ResidualsRate / 100) / par.UsageMonth * 100).ToTotal();
                // MonthlyDepRate is a percent and is computed first, so it is divided by 100 here;
                // the residual enters only through the rate.
                par.MonthlyDepTotal = ((par.OriginalTotal - par.IniImpairmentProvision - par.OpenImpairmentProvision)
                                        * (par.MonthlyDepRate / 100)).ToTotal();
            }
            else
            {
                par.MonthlyDepRate = 0;
                par.MonthlyDepTotal = 0;
            }
        }
    }
}

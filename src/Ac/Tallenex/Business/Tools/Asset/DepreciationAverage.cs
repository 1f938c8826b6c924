/*
 * Straight-line monthly depreciation over the remaining months, written to MonthlyDepTotal and
 * MonthlyDepRate; a non-positive original value or usage month count returns and leaves both
 * untouched.
 */
namespace Tallenex.Business.Tools.Asset
{
    /// <summary>
    /// ==临时核算 = 净值 /(耐用月份 - 已提月份 - 已折月份);
    /// </summary>
    public class DepreciationAverage : DepreciationAlgorithmStrategy
    {
        public override void Compute(Model.Asset.Ac_Bas_Asset_Index_Dto par)
        {
            if (par.OriginalTotal <= 0)
            {
                return;
            }
            if (par.UsageMonth <= 0)
            {
                return;
            }

            decimal period = (par.UsageMonth - par.IniComputeMonth - par.OpenComputeMonth) * 1.0M;
            if (period != 0)
            {
                // Example: original 12000, no prior depreciation or impairment, residual 0, 24
                // usage months with IniComputeMonth 4 and OpenComputeMonth 0 gives 12000 / 20 =
                // 600 a month, and the rate then becomes 600 / 12000 * 100 = 5.
                par.MonthlyDepTotal = ((par.OriginalTotal - par.IniDepreciationTotal - par.OpenDepreciationTotal
                        - par.ResidualsRateValue - par.IniImpairmentProvision - par.OpenImpairmentProvision) / period).ToTotal();
            }
            else
            {
                par.MonthlyDepTotal = 0;
            }

            if (par.MonthlyDepTotal == 0)
            {
                par.MonthlyDepRate = 0;
            }
            else
            {
                par.MonthlyDepRate = (par.MonthlyDepTotal / par.OriginalTotal * 100).ToTotal();
            }
        }
    }
}

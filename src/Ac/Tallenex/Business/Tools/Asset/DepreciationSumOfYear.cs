/*
 * Sum-of-years-digits monthly depreciation. It finds which month of the asset's life is being
 * computed, either from the counted months or, for a fresh asset, from its first depreciation
 * period up to the cached period. It then writes that year's share of original value less
 * residual, divided by 12, to MonthlyDepTotal.
 */
using System;
using System.Linq;

namespace Tallenex.Business.Tools.Asset
{
    /// <summary>
    /// 年数总和计提折旧算法
    /// </summary>
    public class DepreciationSumOfYear : DepreciationAlgorithmStrategy
    {
        public override void Compute(Model.Asset.Ac_Bas_Asset_Index_Dto par)
        {
            // Returns without writing once the asset is fully depreciated, for example 60 usage
            // months with 60 counted.
            if (par.UsageMonth <= 0 || par.OriginalTotal <= 0 || par.UsageMonth <= par.CountComputeMonth)
            {
                return;
            }
            // Under 12 usage months gives 0 years and returns; months beyond whole years are
            // dropped, so 30 months counts as 2 years.
            int year = par.UsageMonth / 12;
            if (year == 0)
            {
                return;
            }
            int monthNumber = 0;
            if (par.CountComputeMonth <= 0)
            {
                int sid = LoginUserInfo.Sid;
                DateTime startDate = Ac.Business.Core.Bill.PeriodService.GetStartUsingPeroidInfo(sid).FbeginData;
                {
                    if (par.PostingDate < startDate)
                    {
                        // PostingDate is moved on the asset itself, so callers see the effective
                        // start date after Compute.
                        par.PostingDate = startDate;
                    }
                    else
                    {
                        var periodList = Ac.Business.Core.Bill.PeriodService.GetList(sid);
                        var period = periodList.FirstOrDefault(p => p.FbeginData <= par.PostingDate && p.FEndData >= par.PostingDate);
                        if (period == null)
                        {
                            return;
                        }
                        // Without the policy flag, the following period is used; if that period is
                        // missing, the method returns.
                        if (!par.DepreciationPolicy)
                        {
                            if (period.FMonth < 12)
                            {
                                period = periodList.FirstOrDefault(p => p.FYear == period.FYear && p.FMonth == (period.FMonth + 1));
                            }
                            else
                            {
                                period = periodList.FirstOrDefault(p => p.FYear == (period.FYear + 1) && p.FMonth == 1);
                            }
                            if (period == null)
                            {
                                return;
                            }
                        }
                        par.PostingDate = period.FbeginData;
                    }
                    var period_year = Ac.Core.Cache.CachePeriod.GetData(sid);
                    // Includes the cached period itself: a start in month 11 of the prior year
                    // with cached month 2 gives 12 + 2 + 1 - 11 = 4.
                    monthNumber = ((period_year.FYear - par.PostingDate.Year) * 12) + period_year.FMonth + 1 - par.PostingDate.Month;
                }
            }
            else
            {
                // Months already depreciated; the month computed now is the next one.
                monthNumber = par.CountComputeMonth + 1;
            }

            if (monthNumber <= 0)
            {
                return;
            }
            // Sum-of-years rate in percent. Example: 5 years (sum 15) with monthNumber 14 gives year index
            // 1, so (5 - 1) / 15 * 100 = 26.67.
            decimal total = (((decimal)(year - (monthNumber - 1) / 12) / ((decimal)year * ((decimal)year + 1) * 0.5M)) * 100).ToTotal();
            // Example: original 10000, residual 1000 and rate 26.67 give 9000 * 0.2667 / 12 =
            // 200.025 before ToTotal.
            par.MonthlyDepTotal = ((par.OriginalTotal - par.ResidualsRateValue) * (total / 100) / 12).ToTotal();
        }
    }
}

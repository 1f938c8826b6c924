/*
 * Double-declining-balance monthly depreciation. It derives a yearly amount from net value and
 * counts months from the asset's first depreciation month to the cached period. It then writes
 * MonthlyDepTotal, switching to an even 24-month spread and setting IsLastTwoYear once 24 or fewer
 * months remain.
 */
using System;
using System.Linq;

namespace Tallenex.Business.Tools.Asset
{
    /// <summary>
    /// 双倍余额递减折旧法
    /// 第k年折旧额=期初账面净值/预计使用期年数*2
    /// 具体参照固定资产管理 折旧算法
    /// </summary>
    public class DepreciationDoubleDecliningBalance : DepreciationAlgorithmStrategy
    {
        public override void Compute(Model.Asset.Ac_Bas_Asset_Index_Dto par)
        {
            if (par.UsageMonth <= 0 || par.UsageMonth % 12 != 0 || par.NetValue <= 0)
            {
                return;
            }
            // Example: net value 10000 over 60 months gives 10000 * 2 / 5 = 4000 a year.
            decimal year_amount = par.NetValue * (2.0M / (par.UsageMonth / 12));
            int sid = LoginUserInfo.Sid;
            DateTime startDate = Ac.Business.Core.Bill.PeriodService.GetStartUsingPeroidInfo(sid).FbeginData;
            // 开始使用日期
            DateTime date = DateTime.Now.Date;
            if (par.PostingDate < startDate)
            {
                date = startDate;
            }
            else
            {
                var periodList = Ac.Business.Core.Bill.PeriodService.GetList(sid);
                var period = periodList.FirstOrDefault(p => p.FbeginData <= par.PostingDate && p.FEndData >= par.PostingDate);
                if (period == null)
                {
                    return;
                }
                // Without the policy flag, depreciation starts in the period after posting, with
                // month 12 rolling into month 1 of the next year.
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
                date = period.FbeginData;
            }
            // 折旧年
            var period_year = Ac.Core.Cache.CachePeriod.GetData(sid);
            // Counts both ends: start month 3 and cached month 5 of the same year give 3.
            int elapsedMonths = ((period_year.FYear - date.Year) * 12) + period_year.FMonth + 1 - date.Month;
            // 后2年平均折旧
            if (par.UsageMonth - elapsedMonths > 24)
            {
                if (elapsedMonths % 12 != 11)
                {
                    par.MonthlyDepTotal = year_amount / 12;
                }
                else
                {
                    // When elapsedMonths % 12 is 11, this month takes year_amount minus eleven
                    // ToTotal monthly amounts, so twelve consecutive months add up to year_amount.
                    par.MonthlyDepTotal = year_amount - ((year_amount / 12).ToTotal() * 11);
                }
            }
            else
            {
                // With 24 or fewer months left, for example 60 usage months and 36 elapsed, net
                // value less residual is spread evenly over 24 months.
                par.MonthlyDepTotal = (par.NetValue - par.ResidualsRateValue) / 24M;
                par.IsLastTwoYear = true;
            }
            par.MonthlyDepTotal = par.MonthlyDepTotal.ToTotal();
        }
    }
}

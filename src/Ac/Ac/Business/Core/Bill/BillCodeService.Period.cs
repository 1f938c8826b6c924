/*
 * Checks whether a voucher number is already taken, limiting the search to the same day,
 * accounting period or year according to the voucher number rule. The period and year bounds come
 * from a query over the account set's periods.
 */
using Ac.Model.Bill;
using Ac.Model.Cache;
using System;
using System.Linq;

namespace Ac.Business.Core.Bill
{
    public static partial class BillCodeService
    {
        /// <summary>
        /// 凭证日期所在的会计期间，年度起止为该日期所在年度的最早开始日期和最晚结束日期；没有该期间时为 null
        /// </summary>
        private static Ac_Bas_Period_Cache GetVocherPeriodData(VocherNoCodeDto par)
        {
            // FYear is matched against the calendar year of BillDate, and FirstOrDefault gives
            // null when no period contains the date.
            return DbManger.Ado.SqlQuery<Ac_Bas_Period_Cache>(@"SELECT FbeginData, FEndData ,
                    YbeginData = ( SELECT MIN(FbeginData) FROM dbo.Ac_Bas_Period WHERE Sid = @Sid AND FYear = @FYear ),
                    YEndData = ( SELECT MAX(FEndData) FROM dbo.Ac_Bas_Period WHERE Sid = @Sid AND FYear = @FYear )
                    FROM dbo.Ac_Bas_Period WHERE Sid = @Sid AND @BillDate BETWEEN FbeginData AND FEndData",
                new { par.Sid, FYear = par.BillDate.Year, BillDate = par.BillDate.Date }).FirstOrDefault();
        }

        /// <summary>
        /// 凭证号是否已被同账套、同凭证字的另一张凭证占用；范围按凭证编号规则（1按日、2按期间、3按年度，其他不限日期），与 GetNewVocherNo 相同
        /// </summary>
        public static bool VocherNoRepeatCheck(Models.Ac_Bill_Voucher_Index_Db index)
        {
            // Excluding the voucher's own Id lets an edited voucher keep its number.
            var query = DbManger.Queryable<Models.Ac_Bill_Voucher_Index_Db>()
                .Where(p => p.Sid == index.Sid && p.Type == index.Type && p.VoucherNo == index.VoucherNo && p.Id != index.Id);
            DateTime billDate = index.BillDate.Date;
            int voucherNoRule = Ac.Core.Cache.CacheFinancialParameterSetting.Data.VoucherNoRule;
            if (voucherNoRule == 1)
            {
                query = query.Where(p => p.BillDate == billDate);
            }
            else if (voucherNoRule == 2 || voucherNoRule == 3)
            {
                Ac_Bas_Period_Cache periodInfo = GetVocherPeriodData(new VocherNoCodeDto { BillDate = billDate, Sid = index.Sid, Type = index.Type });
                // When no period contains the date, rules 2 and 3 add no date limit, and the
                // number is checked across all dates.
                if (periodInfo != null)
                {
                    // Rule 2 uses the period's bounds, and rule 3 uses the year's earliest begin
                    // and latest end.
                    DateTime begin = voucherNoRule == 2 ? periodInfo.FbeginData : periodInfo.YbeginData;
                    DateTime end = voucherNoRule == 2 ? periodInfo.FEndData : periodInfo.YEndData;
                    query = query.Where(p => p.BillDate >= begin && p.BillDate <= end);
                }
            }
            return query.Any();
        }
    }
}

/*
 * Checks a voucher's date against the account set's accounting periods. On success it writes the
 * matching FYear and FMonth onto the voucher and returns an empty string; otherwise it returns a
 * message. Once a cached current period exists, dates inside it are settled without a query. Dates
 * after it, and any acceptable date when no cache exists, are resolved through a database lookup
 * of the covering period.
 */
using Ac.Core.Cache;
using Ac.Model.Cache;
using Models;
using System;
using System.Linq;

namespace Ac.Business.Core.Bill
{
    public static class BillDataService
    {
        public static string VocherBillDataCheck(this Ac_Bill_Voucher_Index_Db par)
        {
            Ac_Bas_Period_Cache nowPeriod = CachePeriod.GetData(par.Sid);

            Ac_Bas_Period_Dto periodInfo = null;
            if (nowPeriod == null)
            {
                // With no cached period, the start-month period's begin date is the lower bound.
                // DateTime.MinValue is read as no start-month period found.
                DateTime startDate = DbManger.Queryable<Ac_Bas_Period_Db>()
                                 .Where(s => s.Sid == par.Sid && s.IsStartMonth == true)
                                 .Select(s => s.FbeginData)
                                 .First();
                if (startDate == DateTime.MinValue)
                {
                    return "未找到总账期间信息！";
                }
                else
                {
                    if (par.BillDate < startDate)
                    {
                        return "凭证日期必须大于等于启用期间的开始时间！";
                    }
                }
            }
            else
            {
                if (par.BillDate < nowPeriod.FbeginData)
                {
                    return "凭证日期必须大于等于本期开始日期！";
                }
                else if (par.BillDate <= nowPeriod.FEndData)
                {
                    par.FYear = nowPeriod.FYear;
                    par.FMonth = nowPeriod.FMonth;
                    return string.Empty;
                }
            }

            // Reached for dates after the cached period, or for any date on or after the start
            // date when nothing is cached.
            periodInfo = GetPeriodByDate(par);
            if (periodInfo == null)
            {
                return "未找到当前凭证日期所在会计期间！";
            }
            par.FYear = periodInfo.FYear;
            par.FMonth = periodInfo.FMonth;
            return string.Empty;
        }

        private static Ac_Bas_Period_Dto GetPeriodByDate(Ac_Bill_Voucher_Index_Db par)
        {
            // Both bounds are inclusive, and the mapped result is treated as "no period" by the
            // caller when null.
            Ac_Bas_Period_Db data = DbManger.Queryable<Ac_Bas_Period_Db>()
                                                  .Where(p => p.Sid == par.Sid && p.FbeginData <= par.BillDate && par.BillDate <= p.FEndData)
                                                  .First();
            return ObjectMapper.Mapping<Ac_Bas_Period_Dto>(data);
        }
    }
}

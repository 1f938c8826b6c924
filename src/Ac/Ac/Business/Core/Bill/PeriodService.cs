/*
 * Read helpers for an account set's accounting periods. IsAccountOpening, HasPeriodInfo and
 * GetStartUsingPeroidInfo replace a sid of zero or less with the logged-in user's Sid.
 * CurrentPeriod and CurrentCashierStartDate use their argument as given, defaulting to 2. The
 * account set counts as opened when CachePeriod holds a current period. Before that, CurrentPeriod
 * falls back to the period flagged IsStartMonth, and GetPostingDateByBillVersion returns its
 * bounds.
 */
using Ac.Core.Cache;
using Ac.Model.Bill;
using Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ac.Business.Core.Bill
{
    public static class PeriodService
    {
        public static List<Ac_Bas_Period_Dto> GetList(int sid)
        {
            return ObjectMapper.MappingList<Ac_Bas_Period_Dto>(DbManger.GetList<Ac_Bas_Period_Db>(p => p.Sid == sid));
        }

        /// <summary>
        /// 判断账套是否已开账
        /// </summary>
        /// <param name="sid"></param>
        /// <returns></returns>
        public static bool IsAccountOpening(int sid = 0)
        {
            if (sid <= 0)
            {
                sid = LoginUserInfo.Sid;
            }
            // Opened status rests only on the cache entry, with no database query.
            return CachePeriod.GetData(sid) != null;
        }


        /// <summary>
        /// 当前账套是否设置期间
        /// </summary>
        /// <param name="sid"></param>
        /// <returns></returns>
        public static bool HasPeriodInfo(int sid = 0)
        {
            if (sid <= 0)
            {
                sid = LoginUserInfo.Sid;
            }

            // All periods of the account set are loaded before Any checks whether at least one
            // exists.
            return DbManger.GetList<Ac_Bas_Period_Db>(p => p.Sid == sid).Any();
        }

        /// <summary>
        /// 获取账套启用期间
        /// </summary>
        /// <param name="sid"></param>
        /// <returns></returns>
        public static Ac_Bas_Period_Dto GetStartUsingPeroidInfo(int sid = 0)
        {
            if (sid <= 0)
            {
                sid = LoginUserInfo.Sid;
            }
            return ObjectMapper.Mapping<Ac_Bas_Period_Dto>(DbManger.GetFirst<Ac_Bas_Period_Db>(p => p.Sid == sid && p.IsStartMonth == true));
        }

        /// <summary>
        ///  当前账套当前期间
        /// </summary>
        /// <param name="sid"></param>
        /// <returns>账套无期间返回NULL</returns>
        public static Ac_Bas_Period_Dto CurrentPeriod(int sid = 2)
        {
            var cache = CachePeriod.GetData(sid);
            // The cached current period wins; without it the start-month period is returned, which
            // may also be null.
            if (cache != null) return ObjectMapper.Mapping<Ac_Bas_Period_Dto>(cache);
            return GetStartUsingPeroidInfo(sid);
        }

        /// <summary>
        /// 单据默认过账日期范围: the bounds of the logged-in account set's current period (the
        /// start-month period before opening), for the business type's report or bill.
        /// </summary>
        public static (DateTime FBeginDate, DateTime FEndDate) GetPostingDateByBillVersion(int billBusinessType)
        {
            var period = CurrentPeriod(LoginUserInfo.Sid);
            // The check raises "no accounting period set" when period is null, before its bounds
            // are read.
            CustomError.Check(period == null, "当前账套未设置会计期间");
            return (period.FbeginData, period.FEndData);
        }

        public static DateTime CurrentCashierStartDate(int sid = 2)
        {
            var cur = CacheCashierCurrentPeriod.GetData(sid);
            // Tries the cashier current-period start first, then the cashier period cache's start,
            // and returns DateTime.MinValue when neither cache has an entry.
            return cur?.FbeginData ?? CacheCashierPeriod.GetData(sid)?.FbeginData ?? DateTime.MinValue;
        }
    }

}

/*
 * Closes and reopens cashier months for one account set by changing the current and month-end
 * flags on its period rows. Checkout reads the current period from the cache and closes every row
 * flagged current. It then moves the current flag to the next month, where December rolls over to
 * January of the next year. If that month has no row, it first copies the previous year's periods
 * into the new year. Both public methods invalidate the cashier period cache after writing.
 */
using Ac.IBusiness.Cashier.Business;
using Ac.Model.Cashier.Bill;
using Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Ac.Business.TypeS.Sys;

namespace Ac.Business.TypeS.Cashier.Business
{
    public class CashierCheckoutService : ICashierCheckoutService
    {
        public ObjResult<bool> Checkout(int sid)
        {
            var period = Ac.Core.Cache.CacheCashierCurrentPeriod.GetData(sid);
            if (period == null)
            {
                return ObjResult<bool>.Error("当前出纳期间未设置！");
            }
            // Clears the current flag on every row of the account set that holds it, not only on
            // the cached period, and marks each of those rows month-end closed.
            DbManger.Updateable<Ac_Bas_Period_Db>()
                .SetColumns(p => p.IsCurrentCashier == false)
                .SetColumns(p => p.IsMonthEndCashier == true)
                .Where(p => p.Sid == sid && p.IsCurrentCashier == true).ExecuteCommand();

            // For month 12 of year Y the target is month 1 of year Y+1; for month 5 of year Y it
            // is month 6 of year Y.
            short fyear = period.FMonth == 12 ? (short)(period.FYear + 1) : period.FYear;
            byte fMonth = period.FMonth == 12 ? (byte)1 : (byte)(period.FMonth + 1);
            //当前月份已经记账（反结账）
            int count = DbManger.Updateable<Ac_Bas_Period_Db>()
                .SetColumns(p => p.IsCurrentCashier == true)
                .Where(p => p.Sid == period.Sid && p.FYear == fyear && p.FMonth == fMonth).ExecuteCommand();
            // A count of zero means no row exists yet for the target month, so the whole year is
            // created and the same update is run again.
            if (count == 0)
            {
                //此为最后一个月份，生成新年份的会计期间
                CreateNextPeriod(period.Sid, fyear);
                //再修改会计期间，篡改为当前期间
                DbManger.Updateable<Ac_Bas_Period_Db>()
                    .SetColumns(p => p.IsCurrentCashier == true)
                    .Where(p => p.Sid == period.Sid && p.FYear == fyear && p.FMonth == fMonth).ExecuteCommand();
            }
            // Runs after all updates so that the next cache read sees the new flags.
            Ac.Core.Cache.CacheManager.InvalidCashierPeriod(sid);
            return new ObjResult<bool>(true);
        }

        /// <summary>
        /// Copies the account set's period rows of the previous year into fyear with dates moved
        /// one year.
        /// </summary>
        private void CreateNextPeriod(int sid, short fyear)
        {
            // Takes the rows of the year before fyear. If there are none, an empty list is
            // inserted.
            List<Ac_Bas_Period_Db> list = DbManger.GetList<Ac_Bas_Period_Db>(p => p.Sid == sid && p.FYear == (fyear - 1));
            List<Ac_Bas_Period_Db> newPeriodList = new List<Ac_Bas_Period_Db>();
            list.ForEach(x =>
            {
                Ac_Bas_Period_Db period = new Ac_Bas_Period_Db
                {
                    Id = IdTools.NextId(),
                    Sid = x.Sid,
                    FYear = fyear,
                    FMonth = x.FMonth,
                    FbeginData = x.FbeginData.AddYears(1)
                };
                // The last day of February is handled on its own. If the source ended on February
                // 28 in a common year, AddYears would keep the 28th even in a leap target year, so
                // the target's own last day, the 29th, is computed instead. Other end dates are
                // shifted with AddYears.
                if (x.FEndData.Month == 2)
                {
                    if (x.FEndData.Day == DateTime.DaysInMonth(x.FYear, 2))
                    {
                        period.FEndData = new DateTime(fyear, 2, DateTime.DaysInMonth(fyear, 2));
                    }
                    else
                    {
                        period.FEndData = x.FEndData.AddYears(1);
                    }
                }
                else
                {
                    period.FEndData = x.FEndData.AddYears(1);
                }
                newPeriodList.Add(period);
            });
            DbManger.InsertableList(newPeriodList);
        }

        /// <summary>
        /// Reopens the given month as the current one and clears its month-end mark.
        /// </summary>
        public ObjResult<bool> ReverseCheckout(int sid, short year, byte month)
        {
            DbManger.Updateable<Ac_Bas_Period_Db>()
                .SetColumns(p => p.IsCurrentCashier == true)
                .SetColumns(p => p.IsMonthEndCashier == false)
                .Where(p => p.Sid == sid && p.FYear == year && p.FMonth == month).ExecuteCommand();

            // Every later period, meaning a later month in the same year or any later year, loses
            // both flags. Earlier months keep their month-end mark.
            DbManger.Updateable<Ac_Bas_Period_Db>()
               .SetColumns(p => p.IsCurrentCashier == false)
               .SetColumns(p => p.IsMonthEndCashier == false)
               .Where(p => p.Sid == sid && (p.FYear == year && p.FMonth > month || p.FYear > year)).ExecuteCommand();
            Ac.Core.Cache.CacheManager.InvalidCashierPeriod(sid);
            return new ObjResult<bool>(true);
        }
    }
}

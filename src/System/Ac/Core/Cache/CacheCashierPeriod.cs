/*
 * Caches, per account and sid, the cashier start-period row mapped to a DTO, filled with the year,
 * month and dates of the linked period. A missing cashier row gives null, which is not cached.
 * Call Invalid after changing either row.
 */
using Ac.Model.Cashier;
using Models;
using System;

namespace Ac.Core.Cache;

/// <summary>
/// 出纳启用期间缓存（Ac_Bas_Cashier_Period 及其对应的 Ac_Bas_Period 期间）
/// </summary>
public static class CacheCashierPeriod
{
    private static readonly TenantCache<Ac_Bas_Cashier_Period_Dto> cache = new TenantCache<Ac_Bas_Cashier_Period_Dto>();

    /// <summary>
    /// 帐套 sid 的出纳启用期间；出纳未设置期间时为 null
    /// </summary>
    public static Ac_Bas_Cashier_Period_Dto GetData(int sid)
    {
        return cache.Get(sid, () =>
        {
            var cashier = DbManger.GetFirst<Ac_Bas_Cashier_Period_Db>(p => p.Sid == sid);
            if (cashier == null)
                return null;
            var data = ObjectMapper.Mapping<Ac_Bas_Cashier_Period_Dto>(cashier);
            // The period is found by Id alone. If it is missing, the DTO is still returned, with
            // the year, month and date fields left at their defaults.
            var period = DbManger.GetFirst<Ac_Bas_Period_Db>(p => p.Id == cashier.PeriodId);
            if (period != null)
            {
                data.FYear = period.FYear;
                data.FMonth = period.FMonth;
                data.FbeginData = period.FbeginData;
                data.FEndData = period.FEndData;
            }
            return data;
        });
    }

    public static void Invalid(int sid)
    {
        cache.Invalid(sid);
    }
}

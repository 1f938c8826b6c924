/*
 * Caches, per login account and sid, the period flagged IsCurrentCashier. It reuses
 * CachePeriod.ToCache for the mapping and year range. Invalid must be called after that flag moves
 * to another period.
 */
using Ac.Model.Cache;
using Models;
using System;

namespace Ac.Core.Cache;

/// <summary>
/// 出纳当前期间缓存（Ac_Bas_Period 中 IsCurrentCashier 的期间）
/// </summary>
public static class CacheCashierCurrentPeriod
{
    private static readonly TenantCache<Ac_Bas_Period_Cache> cache = new TenantCache<Ac_Bas_Period_Cache>();

    /// <summary>
    /// 帐套 sid 的出纳当前期间；没有时为 null
    /// </summary>
    public static Ac_Bas_Period_Cache GetData(int sid)
    {
        return cache.Get(sid, () =>
        {
            // When no row has the flag, ToCache returns null, which TenantCache does not store, so
            // the query runs again on the next call.
            var period = DbManger.GetFirst<Ac_Bas_Period_Db>(p => p.Sid == sid && p.IsCurrentCashier == true);
            return CachePeriod.ToCache(period);
        });
    }

    public static void Invalid(int sid)
    {
        cache.Invalid(sid);
    }
}

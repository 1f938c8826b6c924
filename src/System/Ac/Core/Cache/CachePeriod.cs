/*
 * Caches, per account and sid, the period flagged IsCurrent, extended with the whole fiscal year's
 * start and end. ToCache is shared with CacheCashierCurrentPeriod, so changing it affects both
 * caches.
 */
using Ac.Model.Cache;
using Models;
using System;
using System.Linq;

namespace Ac.Core.Cache;

/// <summary>
/// 当前会计期间缓存（Ac_Bas_Period 中 IsCurrent 的期间，年度起止取该年度最早、最晚的期间日期）
/// </summary>
public static class CachePeriod
{
    private static readonly TenantCache<Ac_Bas_Period_Cache> cache = new TenantCache<Ac_Bas_Period_Cache>();

    /// <summary>
    /// 帐套 sid 的当前期间；未开账（没有当前期间）时为 null
    /// </summary>
    public static Ac_Bas_Period_Cache GetData(int sid)
    {
        // The sid is both the cache key and the query filter, so different sids never share an
        // entry.
        return cache.Get(sid, () =>
        {
            var period = DbManger.GetFirst<Ac_Bas_Period_Db>(p => p.Sid == sid && p.IsCurrent == true);
            return CachePeriod.ToCache(period);
        });
    }

    public static void Invalid(int sid)
    {
        cache.Invalid(sid);
    }

    /// <summary>
    /// 期间行转为缓存模型，年度起止为同一帐套同一年度所有期间的最早开始日期和最晚结束日期
    /// </summary>
    internal static Ac_Bas_Period_Cache ToCache(Ac_Bas_Period_Db period)
    {
        if (period == null)
            return null;
        var data = ObjectMapper.Mapping<Ac_Bas_Period_Cache>(period);
        // The year list always includes the given period itself, so Min and Max have at least one
        // row.
        var year = DbManger.GetList<Ac_Bas_Period_Db>(p => p.Sid == period.Sid && p.FYear == period.FYear);
        // For a year whose periods run first to twelfth, YbeginData is the first period's begin
        // date and YEndData is the twelfth period's end date.
        data.YbeginData = year.Min(p => p.FbeginData);
        data.YEndData = year.Max(p => p.FEndData);
        return data;
    }
}

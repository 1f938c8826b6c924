/*
 * Caches values per (login account, sid) in a concurrent dictionary and loads through a
 * caller-supplied function on a miss. Null results are not stored, so absent data is queried again
 * on every call.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace Ac.Core.Cache;

/// <summary>
/// 按账套(租户)和帐套Sid缓存的数据：键为 (当前登录账套ID, sid)；读出 null 时不缓存，下次再查
/// </summary>
internal class TenantCache<T> where T : class
{
    private readonly ConcurrentDictionary<(long, int), T> container = new ConcurrentDictionary<(long, int), T>();

    public T Get(int sid, Func<T> load)
    {
        // The account id is read at call time, so the same sid under two logged-in accounts uses
        // two separate entries.
        var key = (LoginUserInfo.AccountID, sid);
        if (container.TryGetValue(key, out T value))
            return value;
        // Two concurrent misses can both run load; the later assignment is the one kept.
        value = load();
        if (value != null)
            container[key] = value;
        return value;
    }

    /// <summary>
    /// 使当前账套的 sid 数据失效
    /// </summary>
    public void Invalid(int sid)
    {
        // Removes only the entry of the current login account.
        container.TryRemove((LoginUserInfo.AccountID, sid), out T value);
    }

    /// <summary>
    /// 使指定账套的全部数据失效
    /// </summary>
    public void InvalidAccount(long accountId)
    {
        // The matching keys are copied with ToList before removal, so removing entries never
        // alters the sequence being enumerated.
        foreach (var key in container.Keys.Where(p => p.Item1 == accountId).ToList())
            container.TryRemove(key, out T value);
    }
}

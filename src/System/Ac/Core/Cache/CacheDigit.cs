/*
 * Caches the decimal-place configuration for the current account as a dictionary keyed by
 * TypeName, under sid 0.
 */
using Ac.IBusiness.Config;
using Ac.Model.System;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ac.Core.Cache;

/// <summary>
/// 小数位数精度缓存，键为类型名（如 "Total"、"Qty"、"Price"、"ExchangeRate"）
/// </summary>
public static class CacheDigit
{
    private static readonly TenantCache<Dictionary<string, Ac_Digit_Configuration_Dto>> cache = new TenantCache<Dictionary<string, Ac_Digit_Configuration_Dto>>();

    /// <summary>
    /// 当前账套的小数位数精度
    /// </summary>
    public static Dictionary<string, Ac_Digit_Configuration_Dto> Data
    {
        // ToDictionary throws on a duplicate TypeName. The cached dictionary itself is returned,
        // so callers must not modify it.
        get { return cache.Get(0, () => IocManager.Resolve<IDigitConfigurationService>().Getlist().ToDictionary(p => p.TypeName)); }
    }

    /// <summary>
    /// 使当前账套的精度失效
    /// </summary>
    public static void Invalid()
    {
        cache.Invalid(0);
    }
}

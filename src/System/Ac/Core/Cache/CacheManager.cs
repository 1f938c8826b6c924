using System;

namespace Ac.Core.Cache;

/// <summary>
/// 数据变更后使相关缓存失效
/// </summary>
public static class CacheManager
{
    /// <summary>
    /// 会计期间变更（结账、反结账、重建等）
    /// </summary>
    public static void InvalidPeriod(int sid)
    {
        CachePeriod.Invalid(sid);
    }

    /// <summary>
    /// 出纳期间变更
    /// </summary>
    public static void InvalidCashierPeriod(int sid)
    {
        CacheCashierPeriod.Invalid(sid);
        CacheCashierCurrentPeriod.Invalid(sid);
    }

    /// <summary>
    /// 当前账套财务参数变更
    /// </summary>
    public static void InvalidFinancialParameter()
    {
        CacheFinancialParameterSetting.Invalid(LoginUserInfo.AccountID);
    }

    /// <summary>
    /// 小数位数精度变更
    /// </summary>
    public static void InvalidDigitDigitConfiguration()
    {
        CacheDigit.Invalid();
    }

    /// <summary>
    /// 币种变更
    /// </summary>
    public static void InvalidCurrency()
    {
        CacheCurrency.Invalid();
    }
}

/*
 * Caches the currency list for the current login account under sid 0 and hands out a copy on each
 * read.
 */
using Models;
using System;
using System.Collections.Generic;
using Tallenex.Web.Core.BaseInfo;

namespace Ac.Core.Cache;

/// <summary>
/// 币种缓存（BaseInfoTools.GetCurrencylist 的结果，按账套缓存）
/// </summary>
public static class CacheCurrency
{
    private static readonly TenantCache<List<Ac_Bas_Currency_Dto>> cache = new TenantCache<List<Ac_Bas_Currency_Dto>>();

    /// <summary>
    /// 当前账套的币种；每次返回新的列表，调用方增删不影响缓存
    /// </summary>
    public static List<Ac_Bas_Currency_Dto> Data
    {
        // The new List copies only the references, so editing a returned DTO changes the cached
        // item; only adding or removing items is isolated.
        get { return new List<Ac_Bas_Currency_Dto>(cache.Get(0, BaseInfoTools.GetCurrencylist)); }
    }

    public static void Invalid()
    {
        cache.Invalid(0);
    }
}

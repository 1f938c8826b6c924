/*
 * Builds, caches and invalidates the financial settings object for the current account. Data loads
 * every parameter row once and maps it by reflection through ToSetting. Invalid clears every
 * cached entry of the given account, so the next read re-queries.
 */
using Ac.Model.System;
using Models;
using System;
using System.Linq;

namespace Ac.Core.Cache;

/// <summary>
/// 财务参数缓存：Ac_Config_Financial_Parameter 的每行(ConfigKey, ConfigValue)填入 Ac_Sys_Finacial_Setting
/// 的同名属性（不区分大小写；布尔属性取值非0为真），没有行的属性为默认值
/// </summary>
public static class CacheFinancialParameterSetting
{
    private static readonly TenantCache<Ac_Sys_Finacial_Setting> cache = new TenantCache<Ac_Sys_Finacial_Setting>();

    /// <summary>
    /// 当前账套的财务参数
    /// </summary>
    public static Ac_Sys_Finacial_Setting Data
    {
        get { return cache.Get(0, () => ToSetting(DbManger.GetList<Ac_Config_Financial_Parameter_Db>())); }
    }

    /// <summary>
    /// 参数行转为参数设置
    /// </summary>
    internal static Ac_Sys_Finacial_Setting ToSetting(System.Collections.Generic.List<Ac_Config_Financial_Parameter_Db> rows)
    {
        var setting = new Ac_Sys_Finacial_Setting();
        // Only writable public properties are targets. The case-insensitive lookup lets a key such
        // as " abc " fill a property named Abc after the trim below.
        var properties = typeof(Ac_Sys_Finacial_Setting).GetProperties().Where(p => p.CanWrite).ToDictionary(p => p.Name, StringComparer.OrdinalIgnoreCase);
        foreach (var row in rows)
        {
            // Rows with a null key, a null or DBNull value, or a key with no matching property are
            // skipped, so that property keeps its default. For a duplicate key, the later row
            // wins.
            if (row.ConfigKey == null || row.ConfigValue == null || row.ConfigValue is DBNull || !properties.TryGetValue(row.ConfigKey.Trim(), out var property))
                continue;
            // Every value goes through Convert.ToInt32, so a value that cannot be read as an
            // integer throws, and nothing is cached.
            var value = Convert.ToInt32(row.ConfigValue);
            // Bool properties get value != 0, so "2" becomes true. Other types convert from the
            // integer, so a string property gets "1" for 1.
            if (property.PropertyType == typeof(bool))
                property.SetValue(setting, value != 0);
            else
                property.SetValue(setting, Convert.ChangeType(value, property.PropertyType));
        }
        return setting;
    }

    /// <summary>
    /// 使账套的财务参数失效，下次读取时重新查询
    /// </summary>
    public static void Invalid(long accountId)
    {
        cache.InvalidAccount(accountId);
    }
}

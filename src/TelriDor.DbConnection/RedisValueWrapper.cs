using System;
using System.Globalization;

namespace TelriDor.DbConnection;

/// <summary>
/// Redis 值包装器
/// 支持多种数据类型的跨语言序列化和反序列化
/// type: __Null__, Empty, String, Decimal, DateTime, Bool
/// </summary>
public class RedisValueWrapper
{
    /// <summary>
    /// 数据类型标识
    /// </summary>
    public string ValueType { get; set; } = string.Empty;

    /// <summary>
    /// 序列化后的值
    /// </summary>
    public string ValueContent { get; set; } = string.Empty;

    /// <summary>
    /// 创建 Null 值包装器
    /// </summary>
    public static RedisValueWrapper CreateNull()
    {
        return new RedisValueWrapper
        {
            ValueType = "__Null__",
            ValueContent = string.Empty
        };
    }

    /// <summary>
    /// 创建 Empty (空字符串) 值包装器
    /// </summary>
    public static RedisValueWrapper CreateEmpty()
    {
        return new RedisValueWrapper
        {
            ValueType = "Empty",
            ValueContent = string.Empty
        };
    }

    /// <summary>
    /// 创建字符串值包装器
    /// </summary>
    public static RedisValueWrapper CreateString(string value)
    {
        return new RedisValueWrapper
        {
            ValueType = "String",
            ValueContent = value
        };
    }

    /// <summary>
    /// 创建数字值包装器
    /// </summary>
    public static RedisValueWrapper CreateDecimal(decimal value)
    {
        // Invariant culture keeps the dot as the decimal separator, matching the invariant parse
        // on read.
        return new RedisValueWrapper
        {
            ValueType = "Decimal",
            ValueContent = value.ToString(System.Globalization.CultureInfo.InvariantCulture)
        };
    }

    /// <summary>
    /// 创建日期时间值包装器
    /// </summary>
    public static RedisValueWrapper CreateDateTime(DateTime value)
    {
        // The "o" round-trip form keeps full tick precision and the Kind offset, e.g.
        // 2024-01-02T03:04:05.0000000Z for a UTC value.
        return new RedisValueWrapper
        {
            ValueType = "DateTime",
            ValueContent = value.ToString("o") // ISO 8601 格式，确保跨语言兼容
        };
    }

    /// <summary>
    /// 创建布尔值包装器
    /// </summary>
    public static RedisValueWrapper CreateBool(bool value)
    {
        // bool.ToString gives "True" or "False"; lowercasing still parses on read, because
        // bool.TryParse ignores case.
        return new RedisValueWrapper
        {
            ValueType = "Bool",
            ValueContent = value.ToString().ToLower() // 小写确保跨语言一致性
        };
    }

    /// <summary>
    /// 获取原始值（根据类型反序列化）
    /// </summary>
    /// <returns>反序列化后的原始值</returns>
    public object? GetOriginalValue()
    {
        // Null maps to DBNull.Value, not null; a null result means stored content failed to parse
        // for its tag. DateTime parses with the invariant culture and round-trip styles, so the "o"
        // text comes back with its original Kind.
        return ValueType switch
        {
            "__Null__" => DBNull.Value,
            "Empty" => string.Empty,
            "Decimal" => decimal.TryParse(ValueContent, NumberStyles.Number, CultureInfo.InvariantCulture, out var dec) ? dec : null,
            "DateTime" => DateTime.TryParse(ValueContent, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var dt) ? dt : null,
            "Bool" => bool.TryParse(ValueContent, out var b) ? b : null,
            "String" => ValueContent,
            _ => ValueContent
        };
    }

    /// <summary>
    /// 根据原始值自动创建包装器
    /// </summary>
    public static RedisValueWrapper Create(object? rawValue)
    {
        // Order matters: null and DBNull both become the null tag, and an empty string gets its
        // own tag so it reads back as empty text, not DBNull. Unlisted types, such as int or
        // double, fall through to String and read back as text.
        return rawValue switch
        {
            null or DBNull => CreateNull(),
            string str => string.IsNullOrEmpty(str) ? CreateEmpty() : CreateString(str),
            decimal dec => CreateDecimal(dec),
            DateTime dt => CreateDateTime(dt),
            bool b => CreateBool(b),
            _ => CreateString(rawValue.ToString() ?? string.Empty)
        };
    }
}

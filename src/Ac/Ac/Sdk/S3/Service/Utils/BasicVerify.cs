/*
 * Checks text fields of API input one rule at a time. The Required and Range pairs chain checks
 * with ??, so the first failing check supplies the message and a later check runs only when
 * earlier ones pass.
 */
namespace Ac.Sdk.S3.Service.Utils;

/// <summary>
/// 接口参数的基础校验；每个方法通过时返回 null，否则返回错误信息
/// </summary>
public static class BasicVerify
{
    /// <summary>
    /// 长度不超过 maxLength（空值通过）
    /// </summary>
    public static string Length(string value, string name, int maxLength)
    {
        // Null and whitespace-only values pass here; the length counts the untrimmed text, so
        // surrounding spaces count toward maxLength.
        if (value != null && value.Length > maxLength) return $"{name}长度不能超过{maxLength}";
        return null;
    }

    /// <summary>
    /// 必填，且长度不超过 maxLength
    /// </summary>
    public static string Required(string value, string name, int maxLength)
    {
        // Whitespace-only text counts as empty here, unlike in Length.
        if (string.IsNullOrWhiteSpace(value)) return $"{name}不能为空";
        return Length(value, name, maxLength);
    }

    /// <summary>
    /// 必填（不限长度）
    /// </summary>
    public static string Required(string value, string name)
    {
        if (string.IsNullOrWhiteSpace(value)) return $"{name}不能为空";
        return null;
    }

    /// <summary>
    /// 日期按 format 书写（空值通过）
    /// </summary>
    public static string DateTime(string value, string name, string format)
    {
        if (string.IsNullOrWhiteSpace(value)) return null;
        // The trimmed text must match format exactly under the invariant culture, so with
        // yyyy-MM-dd a one-digit month fails.
        if (!global::System.DateTime.TryParseExact(value.Trim(), format, global::System.Globalization.CultureInfo.InvariantCulture, global::System.Globalization.DateTimeStyles.None, out _))
            return $"{name}格式不正确，应为{format}";
        return null;
    }

    /// <summary>
    /// 必填，且日期按 format 书写
    /// </summary>
    public static string RequiredDateTime(string value, string name, string format)
    {
        return Required(value, name) ?? DateTime(value, name, format);
    }

    /// <summary>
    /// 取值为 range 之一（空值通过）
    /// </summary>
    public static string Range(string value, string name, string[] range)
    {
        if (string.IsNullOrWhiteSpace(value)) return null;
        // Matching is exact and case-sensitive after trimming, and the message lists every allowed
        // value.
        if (!range.Contains(value.Trim())) return $"{name}只能是{string.Join("、", range)}";
        return null;
    }

    /// <summary>
    /// 必填，且取值为 range 之一
    /// </summary>
    public static string RequiredRange(string value, string name, string[] range)
    {
        return Required(value, name) ?? Range(value, name, range);
    }

    /// <summary>
    /// 数字文本（空值通过）在 min 到 max 之间（含两端），小数位数不超过 digits
    /// </summary>
    public static string Range(string value, string name, decimal min, decimal max, int digits)
    {
        if (string.IsNullOrWhiteSpace(value)) return null;
        // NumberStyles.Number accepts a sign, a decimal point and thousands separators but no
        // exponent, so 1,000.5 reads as 1000.5.
        if (!decimal.TryParse(value.Trim(), global::System.Globalization.NumberStyles.Number, global::System.Globalization.CultureInfo.InvariantCulture, out decimal number))
            return $"{name}必须是数字";
        return Range(number, name, min, max, digits);
    }

    /// <summary>
    /// 在 min 到 max 之间（含两端），小数位数不超过 digits
    /// </summary>
    public static string Range(decimal value, string name, decimal min, decimal max, int digits)
    {
        if (value < min || value > max) return $"{name}必须在{min}到{max}之间";
        // Trailing zeros don't count: 1.200 with digits 2 equals its rounding and passes, while
        // 1.235 does not; digits outside 0 to 28 make decimal.Round throw.
        if (decimal.Round(value, digits) != value) return $"{name}小数位数不能超过{digits}位";
        return null;
    }
}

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
        if (value != null && value.Length > maxLength) return $"{name}长度不能超过{maxLength}";
        return null;
    }

    /// <summary>
    /// 必填，且长度不超过 maxLength
    /// </summary>
    public static string Required(string value, string name, int maxLength)
    {
        if (string.IsNullOrWhiteSpace(value)) return $"{name}不能为空";
        return Length(value, name, maxLength);
    }

    /// <summary>
    /// 在 min 到 max 之间（含两端），小数位数不超过 digits
    /// </summary>
    public static string Range(decimal value, string name, decimal min, decimal max, int digits)
    {
        if (value < min || value > max) return $"{name}必须在{min}到{max}之间";
        if (decimal.Round(value, digits) != value) return $"{name}小数位数不能超过{digits}位";
        return null;
    }
}

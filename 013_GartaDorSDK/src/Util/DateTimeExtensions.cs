using System;
using System.Globalization;

namespace GartaDor.SDK.Util
{
    /// <summary>
    /// 授权数据中的日期格式
    /// </summary>
    internal static class DateTimeExtensions
    {
        internal static string FormatLongCN(this DateTime value)
        {
            return value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo);
        }

        internal static DateTime ToDateTime(this string value)
        {
            return DateTime.Parse(value, DateTimeFormatInfo.InvariantInfo);
        }
    }
}

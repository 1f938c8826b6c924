/*
 * Formats dates as "yyyy-MM-dd HH:mm:ss" and parses date text with the invariant culture, so the
 * text is the same whatever the machine's locale.
 */
using System;
using System.Globalization;

namespace GartaDor.SDK
{
    /// <summary>
    /// 授权数据中的日期格式
    /// </summary>
    public static class DateTimeExtensions
    {
        public static string FormatLongCN(this DateTime value)
        {
            return value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo);
        }

        public static DateTime ToDateTime(this string value)
        {
            // Unparseable text throws FormatException and null throws ArgumentNullException. Text
            // without a zone parses with an unspecified kind.
            return DateTime.Parse(value, DateTimeFormatInfo.InvariantInfo);
        }
    }
}

// Stand-in for the JalviTec standard library (no package registry serves it), only the members its callers use:
// dates written as text and read back ("yyyy-MM-dd HH:mm:ss"; a text that is no date reads as DateTime.MinValue).
using System;
using System.Globalization;

namespace JalviTec.Standard.Extensions
{
    public static class DateTimeExtensions
    {
        private const string CnFormat = "yyyy-MM-dd HH:mm:ss";

        public static string FormatCN(this DateTime value)
        {
            return value.ToString(CnFormat, CultureInfo.InvariantCulture);
        }

        public static string FormatMillisecond(this DateTime value)
        {
            return value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }

        public static DateTime FormatCN(this string value)
        {
            return value.FormatCN(CnFormat, DateTime.MinValue);
        }

        public static DateTime FormatCN(this string value, string format, DatetimeNullValue nullValue)
        {
            return value.FormatCN(format, nullValue == DatetimeNullValue.MaxValue ? DateTime.MaxValue : DateTime.MinValue);
        }

        /// <summary>
        /// Reads the text in the given format, else in any date form; a text that is no date gives defaultValue.
        /// </summary>
        public static DateTime FormatCN(this string value, string format, DateTime defaultValue)
        {
            if (string.IsNullOrWhiteSpace(value))
                return defaultValue;
            if (DateTime.TryParseExact(value.Trim(), format, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime exact))
                return exact;
            return DateTime.TryParse(value.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime any) ? any : defaultValue;
        }

        public static DateTime ToDate(this string value)
        {
            return value.FormatCN();
        }

        public static string ToDateFormat(this string value, string format)
        {
            DateTime date = value.FormatCN();
            return date == DateTime.MinValue ? string.Empty : date.ToString(format, CultureInfo.InvariantCulture);
        }
    }
}

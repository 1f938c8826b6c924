/*
 * Formats dates with invariant culture and strips the time part.
 */
namespace System
{
    /// <summary>
    /// 日期扩展
    /// </summary>
    public static class DateTimeExtension
    {
        /// <summary>
        /// 按格式输出，如 Format("yyyy-MM-dd")；不给格式时只输出日期
        /// </summary>
        public static string Format(this DateTime value, string format = "yyyy-MM-dd")
        {
            // Invariant culture keeps separators and month names the same on every server.
            return value.ToString(format, Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 单据日期：只取日期部分
        /// </summary>
        public static DateTime ToBillDate(this DateTime value)
        {
            // Keeps only the date at midnight; the Kind is unchanged.
            return value.Date;
        }
    }
}

using System;
using System.Globalization;

namespace TelriDor
{
    public static class DateTimeExtensions
    {

        /// <summary>
        /// 时间转TimeStamp格式
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static long GetTimeStamp(this DateTime dt)
        {
            // The 08:00 epoch treats dt as wall-clock time at UTC+8, and dt.Kind is ignored. For
            // example, 1970-01-01 09:00 gives 3600. Fractional seconds round to the nearest even
            // whole second, so 0.5 gives 0 and 1.5 gives 2.
            DateTime sTime = new DateTime(1970, 1, 1, 8, 0, 0);
            long d = Convert.ToInt64((dt - sTime).TotalSeconds);
            return d;
        }

        /// <summary>
        /// 得到时间戳的时间格式
        /// </summary>
        /// <param name="timeStamp"></param>
        /// <returns></returns>
        public static DateTime GetDateTime(this long timeStamp)
        {
            // The midnight epoch has Unspecified kind, which ToLocalTime treats as UTC, so the
            // result follows this machine's time zone. On a UTC+8 machine, 3600 gives 09:00 on the
            // epoch day.
            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            long lTime = timeStamp * 10000000;
            TimeSpan toNow = new TimeSpan(lTime);
            return dtStart.Add(toNow);
        }

        /// <summary>
        /// 作业批处理当前日期
        /// </summary>
        public static string GetCruDate()
        {
            // Today's date only, with invariant separators.
            return DateTime.Today.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo);
        }

        /// <summary>
        /// 格式化时间 yyyy-MM-dd HH:mm:ss.fff
        /// </summary>
        /// <returns></returns>
        public static string FormatMillisecond(this DateTime obj)
        {
            return FormatCN(obj, "yyyy-MM-dd HH:mm:ss.fff");
        }
        /// <summary>
        /// 格式化时间 yyyy-MM-dd HH:mm:ss
        /// </summary>
        /// <returns></returns>
        public static string LongDateFormatCN(this DateTime obj)
        {
            return FormatCN(obj, "yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// 在当前天的基础上  增加 现在时分秒
        /// </summary>
        /// <returns></returns>
        public static DateTime ToDayAppendNowTime(this DateTime obj)
        {
            string today = FormatCN(obj, "yyyy-MM-dd");
            // Keeps obj's date and replaces its time with the current time to the second.
            // Milliseconds are dropped.
            string nowTime = DateTime.Now.ToString("HH:mm:ss");

            return Convert.ToDateTime(today + " " + nowTime);
        }

        /// <summary>
        /// 格式化时间 yyyy-MM-dd
        /// </summary>
        /// <returns></returns>
        public static string FormatCN(this DateTime obj)
        {
            return FormatCN(obj, "yyyy-MM-dd");
        }

        /// <summary>
        /// 格式化时间 
        /// </summary>
        /// <returns></returns>
        public static string FormatCN(this DateTime obj, string format)
        {
            // InvariantInfo keeps '/' and ':' literal whatever the thread culture is.
            return obj.ToString(format, DateTimeFormatInfo.InvariantInfo);
        }

        public static DateTime ConverterDate(this DateTime obj)
        {
            var minValue = DateTime.MinValue;
            return ConverterDateFormat(obj, minValue, "yyyy-MM-dd");
        }

        public static DateTime ConverterDate(this DateTime obj, DateTime defaultValue)
        {
            return ConverterDateFormat(obj, defaultValue, "yyyy-MM-dd");
        }

        public static DateTime ConvertLongDate(this DateTime obj)
        {
            return ConverterDateFormat(obj, DateTime.Now, "yyyy-MM-dd HH:mm:ss");
        }

        public static DateTime ConverterDate(this DateTime obj, string format)
        {
            return ConverterDateFormat(obj, DateTime.MinValue, format);
        }

        /// <summary>
        /// Round-trips through a string, so precision beyond the format is lost. With yyyy-MM-dd, a
        /// 14:35 time becomes midnight. The parse uses the current culture, and defaultValue is
        /// returned when parsing fails. The result's kind is Unspecified.
        /// </summary>
        public static DateTime ConverterDateFormat(this DateTime obj, DateTime defaultValue, string format = "yyyy-MM-dd")
        {
            try
            {
                DateTime result;
                if (DateTime.TryParse(obj.ToString(format, DateTimeFormatInfo.InvariantInfo), out result))
                {
                    return result;
                }
                return defaultValue;
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Gets today from the first.
        /// </summary>
        /// <returns>My result.</returns>
        public static string FirstOfNow()
        {
            // Built from the current month as yyyy-MM plus "-01".
            return string.Format("{0}-01", DateTime.Now.ToString("yyyy-MM"));
        }

        /// <summary>
        /// Firsts day of month string.
        /// </summary>
        /// <returns>The day of month string.</returns>
        /// <param name="obj">Object.</param>
        /// <param name="format">Format.</param>
        public static string FirstDayOfMonth_String(this DateTime obj, string format = "yyyy-MM-dd")
        {
            return FirstDayOfMonth(obj).ToString(format, DateTimeFormatInfo.InvariantInfo);
        }

        /// <summary>
        /// Firsts the day of.
        /// </summary>
        /// <returns>The day of.</returns>
        /// <param name="obj">Object.</param>
        public static DateTime FirstDayOfMonth(this DateTime obj)
        {
            // Steps back Day-1 days, so the 15th moves back 14 days. The time of day is kept.
            return obj.AddDays(-(obj.Day - 1));
        }

        /// <summary>
        /// Lasts the day of month string.
        /// </summary>
        /// <returns>The day of month string.</returns>
        /// <param name="datetime">Datetime.</param>
        /// <param name="format">Format.</param>
        public static string LastDayOfMonth_String(this DateTime datetime, string format = "yyyy-MM-dd")
        {
            return LastDayOfMonth(datetime).ToString(format, DateTimeFormatInfo.InvariantInfo);
        }

        /// <summary>
        /// Lasts the day of month.
        /// </summary>
        /// <returns>The day of month.</returns>
        /// <param name="datetime">Datetime.</param>
        public static DateTime LastDayOfMonth(this DateTime datetime)
        {
            // Moves to the first day, adds a month, then steps back a day, so month lengths and
            // leap years come out right; a leap-year February gives the 29th. The time of day is
            // kept.
            var firstDay = datetime.AddDays(-datetime.Day + 1);
            firstDay = firstDay.AddMonths(1);
            return firstDay.AddDays(-1);
        }
    }
}

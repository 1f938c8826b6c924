/*
 * Provides midnight-based dates relative to today's local date.
 */
namespace System
{
    /// <summary>
    /// 常用日期：今天、本月第一天和最后一天、若干天前
    /// </summary>
    public static class DateExtension
    {
        public static DateTime CurrentDate { get { return DateTime.Today; } }

        public static DateTime StartMonth { get { return new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1); } }

        /// <summary>
        /// For example, it gives the 30th in a 30-day month and the 29th in a leap-year February.
        /// </summary>
        public static DateTime EndMonth { get { return StartMonth.AddMonths(1).AddDays(-1); } }

        public static DateTime BeforeDay(int days)
        {
            // A negative days value moves forward in time.
            return DateTime.Today.AddDays(-days);
        }
    }
}

/*
 * Sets working and rest days in bulk over a date range. Initialize puts today and the latest
 * accounting-period end into the page context as the default range. BatchSet turns each chosen
 * weekday into every matching date from start to end. It marks rest dates 0 and work dates 1 in a
 * two-column table, then passes that table with the raw range strings to Gp_BatchDealWorkCalendar
 * in one transaction. GetWeekDay and GetWeekName do the weekday matching, keyed by single Chinese
 * weekday characters.
 */
namespace TelriDor.Web.BasicConfigModules.SysManage
{
    using Galbenia.Web.Ajax;
    using Galbenia.Web.Script;

    using System;
    using System.Collections.Generic;
    using System.Data;
    using TelriDor.DbConnection;
    using TelriDor.Web.FrameWorks;
    using JalviTec.ORM;

    public partial class CalendarBatchSet : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["startDate"] =this.GetCruDate();
            Context["endDate"] = this.GetEndDate();
        }

        /// <summary>
        /// 得到默认开始
        /// </summary>
        private string GetCruDate()
        {
            // The invariant culture keeps the yyyy-MM-dd form regardless of the server's culture.
            return DateTime.Today.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo);
        }

        /// <summary>
        /// 得到默认的结束日期
        /// </summary>
        public string GetEndDate()
        {
            using (var dc = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();

                // Style 23 yields yyyy-mm-dd. Sorting FEnd descending makes TOP 1 the end of the
                // last period. No parameters are used.
                string sql = "SELECT TOP 1 CONVERT(VARCHAR(100), FEnd, 23) FROM Ac_Period ORDER BY FEnd DESC";

                return dc.ExecuteScalar<string>(sql, parameters);
            }
        }

        /// <summary>
        /// 批量设置工作日
        /// </summary>
        /// <param name="unSetGroup">休息组</param>
        /// <param name="setGroup">工作组</param>
        [WebMethod]
        public void BatchSet(IList<string> unSetGroup, IList<string> setGroup, string startDate, string endDate)
        {
           
            // Convert.ToDateTime parses with the current culture. A string that does not parse
            // throws before any table or database work.
            DateTime startDT = Convert.ToDateTime(startDate);
            DateTime? endDT = Convert.ToDateTime(endDate);

            IList<string> restDTGroup = new List<string>();
            IList<string> workDTGroup = new List<string>();

            DateTime dt;
            // Duplicate names in a group produce duplicate rows. A weekday in both groups yields,
            // for each date, one row with Lab 0 and one with Lab 1, and the procedure receives
            // both.
            foreach (string week in unSetGroup)
            {
                // The first occurrence is added only when it falls on or before endDate. For example,
                // start 2024-01-01 (Monday) and end 2024-01-02 with Friday selected does not add
                // 2024-01-05.
                dt = GetWeekDay(startDT, week);
                if (dt <= endDT)
                    restDTGroup.Add(dt.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo));
                dt = dt.AddDays(7);

                // Stepping 7 days from the first match: with start on a Wednesday (day 0) and end
                // on day 14, Monday gives days 5 and 12, and day 19 stops the loop.
                while (dt <= endDT)
                {
                    restDTGroup.Add(dt.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo));
                    dt = dt.AddDays(7);
                }
            }

            foreach (string week in setGroup)
            {
                dt = GetWeekDay(startDT, week);
                if (dt <= endDT)
                    workDTGroup.Add(dt.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo));
                dt = dt.AddDays(7);
                while (dt <= endDT)
                {
                    workDTGroup.Add(dt.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo));
                    dt = dt.AddDays(7);
                }
            }

            // Both columns are untyped, so they hold strings. Date is yyyy-MM-dd, and Lab is "0"
            // for rest or "1" for work. All rest rows come before the work rows.
            DataTable dtbl = new DataTable();
            dtbl.Columns.Add("Date");
            dtbl.Columns.Add("Lab");
            for (int i = 0; i < restDTGroup.Count; i++)
            {
                DataRow dr = dtbl.NewRow();
                string restDT = restDTGroup[i];
                dr["Date"] = restDT;
                dr["Lab"] = 0;
                dtbl.Rows.Add(dr);
            }
            for (int i = 0; i < workDTGroup.Count; i++)
            {
                DataRow dr = dtbl.NewRow();
                string workDT = workDTGroup[i];
                dr["Date"] = workDT;
                dr["Lab"] = 1;
                dtbl.Rows.Add(dr);
            }

            using (var dc = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    dc.BeginTransaction();
                    var param = new SqlDbParameters { };
                    // The DataTable goes as a table-valued parameter. The range goes as the
                    // original strings, not the parsed values.
                    param.Add("@tb_Group", dtbl);
                    param.Add("@startDate", startDate);
                    param.Add("@endDate", endDate);

                    dc.Execute("Gp_BatchDealWorkCalendar", param, dc.Transaction, 3600, CommandType.StoredProcedure);
                    dc.Commit();
                }
                catch (Exception e)
                {
                    // Rolls back, then rethrows, so the caller sees the failure.
                    dc.Rollback();
                    throw e;
                }
            }
        }

        /// <summary>
        /// 得到指定的起始日
        /// </summary>
        /// <param name="startDT">开始日期</param>
        /// <param name="weekName">指定星期</param>
        /// <returns>指定星期的起始日</returns>
        private DateTime GetWeekDay(DateTime startDT, string weekName)
        {
            // Scans offsets 0 through 6, so the result is startDT itself or up to six days later.
            // For example, a Wednesday start with "一" matches at i = 5.
            for (int i = 0; i < 7; i++)
            {
                DateTime day = startDT.AddDays(i);
                if (weekName == GetWeekName(day.DayOfWeek))
                {
                    return day;
                }
            }

            // Any name GetWeekName never returns throws here, such as "星期一" or an empty string.
            throw new ArgumentException("无效的星期：" + weekName, nameof(weekName));
        }
        /// <summary>
        /// 得到日期对应的星期
        /// </summary>
        /// <param name="week">日期对象</param>
        /// <returns>星期的字符串表示</returns>
        private string GetWeekName(DayOfWeek week)
        {
            // Maps each DayOfWeek to one Chinese character, with Sunday as 日. The empty default is
            // returned only for values outside the enum.
            string weekName = "";
            switch (week)
            {
                case DayOfWeek.Friday:
                    weekName = "五";
                    break;
                case DayOfWeek.Monday:
                    weekName = "一";
                    break;
                case DayOfWeek.Saturday:
                    weekName = "六";
                    break;
                case DayOfWeek.Sunday:
                    weekName = "日";
                    break;
                case DayOfWeek.Thursday:
                    weekName = "四";
                    break;
                case DayOfWeek.Tuesday:
                    weekName = "二";
                    break;
                case DayOfWeek.Wednesday:
                    weekName = "三";
                    break;
            }

            return weekName;
        }
    }
}

/*
 * Maps Sys_MonthProc table rows via SqlSugar: month number, date range, period numbers, year and
 * remarks.
 */
using System;
using SqlSugar;

namespace Ac.Model.S3
{
    [Serializable]
    [SugarTable("Sys_MonthProc")]
    public class Sys_MonthProc_Db
    {
        /// <summary>
        /// SID and both dates are nullable so null columns map without error.
        /// </summary>
        public int? SID { get; set; }
        public string MonthNo { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public int Period { get; set; }
        public int FPeriod { get; set; }
        public int FYear { get; set; }
        public string Remarks { get; set; }
    }
}

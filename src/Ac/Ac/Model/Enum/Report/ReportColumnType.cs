using System;

namespace Ac.Model.Enum.Report
{
    /// <summary>
    /// 列类型
    /// </summary>
    public enum ReportColumnType
    {
        /// <summary>
        /// 本期累计
        /// </summary>
        CurrentPeriodTotal = 1,

        /// <summary>
        /// 本年累计
        /// </summary>
        CurrentYearTotal = 2,

        /// <summary>
        /// 期初余额 期初
        /// </summary>
        BeginTotal1 = 3,

        /// <summary>
        /// 期末余额(本月数;本年累计) 期末
        /// </summary>
        EndTotal1 = 4,

        /// <summary>
        /// 期初余额(年初数) 年初
        /// </summary>
        BeginTotal2 = 5,

        /// <summary>
        /// 期末余额(年初数) 年末
        /// </summary>
        EndTotal2 = 6,
    }
}

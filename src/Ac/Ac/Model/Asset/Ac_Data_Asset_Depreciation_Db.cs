using System;
using Ac.Model.Asset;
using SqlSugar;

namespace Ac.Model.Asset
{
    /// <summary>
    /// 1465-固定资产Ac_Data_Asset_Depreciation_Db
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Data_Asset_Depreciation")]
    public class Ac_Data_Asset_Depreciation_Db : BaseDb
    {
        /// <summary>
        /// AsId links this schedule row to an asset; FYear is an int here, though the depreciation
        /// bill stores it as a short.
        /// </summary>
        public long AsId { get; set; }

        /// <summary>
        /// 折旧年月
        /// </summary>
        public int FYear { get; set; }

        /// <summary>
        /// 年度开始时间
        /// </summary>
        public DateTime FbeginData { get; set; }

        /// <summary>
        /// 年度结束时间
        /// </summary>
        public DateTime FEndData { get; set; }

        /// <summary>
        /// 折旧月第一天
        /// </summary>
        public DateTime FbeginData1 { get; set; }

        /// <summary>
        /// 年折旧额
        /// </summary>
        public decimal YearTotal { get; set; }

        /// <summary>
        /// 年折旧率
        /// </summary>
        public decimal YearRate { get; set; }

        /// <summary>
        /// 月折旧率
        /// </summary>
        public decimal MonthRate { get; set; }

        /// <summary>
        /// 月折旧额
        /// </summary>
        public decimal MonthTotal { get; set; }

        /// <summary>
        /// 按月折旧额
        /// </summary>
        public decimal MonthTotal1 { get; set; }
    }
}

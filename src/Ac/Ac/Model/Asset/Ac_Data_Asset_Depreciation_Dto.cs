using System;
using Ac.Model.Asset;
using Ac.Model.Enum.Asset;
using Ac.Model.Enum.Bill;

namespace Ac.Model.Asset
{
    /// <summary>
    /// 1465-固定资产Ac_Data_Asset_Depreciation_Dto
    /// </summary>
    [Serializable]
    public class Ac_Data_Asset_Depreciation_Dto
    {
        /// <summary>
        /// Every field mirrors Ac_Data_Asset_Depreciation_Db, including the FbeginData/FEndData
        /// spellings, which are kept as they are so the fields map across by name.
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// Nothing in this type checks that MonthTotal, YearTotal and the two rates agree; the
        /// values are stored as they are given.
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

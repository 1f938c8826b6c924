using Tallenex.Model.Asset;
using System;

namespace Ac.Model.Asset.Report
{
    /// <summary>
    /// 固定资产
    /// </summary>
    [Serializable]
    public class DepreciationScheduleListDto : Ac_Bas_Asset_Index_Dto
    {
        /// <summary>
        /// 本月工作量
        /// </summary>
        public decimal CurrentWorkload { get; set; }

        /// <summary>
        /// 本年工作量
        /// </summary>
        public decimal CurrentYearWorkload { get; set; }

        /// <summary>
        /// 本月折旧
        /// </summary>
        public decimal CurrentDepreciationTotal { get; set; }

        /// <summary>
        /// 本年折旧
        /// </summary>
        public decimal CurrentYearDepreciationTotal { get; set; }

        /// <summary>
        /// 折旧费用来源
        /// </summary>
        public int DepreciationSource { get; set; }
    }

}

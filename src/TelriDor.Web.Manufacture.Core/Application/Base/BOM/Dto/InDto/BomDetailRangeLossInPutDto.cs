using System;

namespace TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.InDto
{
    /// <summary>
    /// bom详情限定区间损耗率参数
    /// </summary>
    [Serializable]
    public class BomDetailRangeLossInPutDto
    {
        /// <value>The NFZ row index.</value>
        public int __RowIndex { get; set; }

        /// <value>The bom identifier.</value>
        public int BomId { get; set; }
        /// <value>The detail identifier.</value>
        public long DetailId { get; set; }
        /// <value>The maximum of the range.</value>
        public decimal? RangeMax { get; set; }
        /// <value>The minimum range.</value>
        public decimal? RangeMin { get; set; }
        /// <value>The show order.</value>
        public int ShowOrder { get; set; }
        /// <value>The loss rate.</value>
        public decimal? LossRate { get; set; }
    }
}

using Galbenia.Web.Ajax;
using System;

namespace TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.OutDto
{
    /// <summary>
    /// bom详情限定区间损耗率参数
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class DetailRangeOutPutDto
    {
        /// <value>The bom identifier.</value>
        public int BomId { get; set; }
        /// <value>The detail identifier.</value>
        public long DetailId { get; set; }
        /// <value>The minimum range.</value>
        public decimal? RangeMin { get; set; }
        /// <value>The maximum of the range.</value>
        public decimal? RangeMax { get; set; }

        /// <value>The loss rate string.</value>
        public string LossRateStr { get; set; }

        /// <value>The loss rate.</value>
        public decimal? LossRate { get; set; }

        /// <value>The show order.</value>
        public int ShowOrder
        {
            get;
            set;
        }
    }
}

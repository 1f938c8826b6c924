using System;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.BOM
{
    /// <summary>
    /// Carries a request to swap one material for another across the BOM detail rows listed in
    /// BomIDs. The material identifiers are strings here, while other BOM requests use int PIDs.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SubstituteMaterialsEditRequest
    {
        /// <summary>
        /// Bom明细ids
        /// </summary>
        public int[] BomIDs { get; set; }

        /// <summary>
        /// 被替换物料编号
        /// </summary>
        public string SubstituteUserCode { get; set; }

        /// <summary>
        /// 被替换物料标识
        /// </summary>
        public string SubstitutePID { get; set; }

        /// <summary>
        /// 新替换物料编号
        /// </summary>
        public string NewSubstituteUserCode { get; set; }

        /// <summary>
        /// 新替换物料标识
        /// </summary>
        public string NewSubstitutePID { get; set; }

        /// <summary>
        /// 被替换物料数量
        /// </summary>
        public int SubstituteQty { get; set; }

        /// <summary>
        /// 替换物料数量
        /// </summary>
        public int OriginalQty { get; set; }

        /// <summary>
        /// 替换物料比例
        /// </summary>
        public int SubstituteProportion { get; set; }
    }
}

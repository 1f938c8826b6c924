using Galbenia.Web.Ajax;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    /// <summary>
    /// Serialized with lower-case keys. One row pairs a product and a unit with a code. IsPtypeCode
    /// tells whether PtypeCode holds a barcode, so the same field can also carry a plain product
    /// code.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class PtypeCodeDto
    {
        /// <summary>
        /// 商品id
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 辅助计量单位id
        /// </summary>
        public int MUID { get; set; }
        /// <summary>
        /// 辅助计量单位代码
        /// </summary>
        public string MUnitCode { get; set; }
        /// <summary>
        /// 商品单位id
        /// </summary>
        public int UID { get; set; }

        /// <summary>
        /// 条码代码
        /// </summary>
        public string PtypeCode { get; set; }
        /// <summary>
        /// 是否是条码
        /// </summary>
        public bool IsPtypeCode { get; set; }
        /// <summary>
        /// 商品全称
        /// </summary>
        public string FullName { get; set; }
    }
}

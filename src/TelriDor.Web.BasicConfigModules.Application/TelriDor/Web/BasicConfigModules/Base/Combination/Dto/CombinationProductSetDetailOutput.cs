using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BasicConfigModules.Base.Combination.Dto
{
    /// <summary>
    /// Mapped from CombinationProductSetDetailOutputEntity; each instance is one row of the Details
    /// list of CombinationProductSetOutput, and keys go to the client in lower case.
    /// </summary>
    [CreateMapFromAttribute(true, typeof(CombinationProductSetDetailOutputEntity))]
    [EntityClassAttribute(LowerCaseKey = true)]
    public class CombinationProductSetDetailOutput
    {
        /// <summary>
        /// 商品ID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        ///  商品编码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public int UID { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public string Unit { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 核算价
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 总额
        /// </summary>
        public decimal Total { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        public int ItemID { get; set; }
        /// <summary>
        /// 编码
        /// </summary>
        public string ItemName { get; set; }
        /// <summary>
        /// 规格
        /// </summary>
        public string Standard { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        public string EntryCode { get; set; }
        /// <summary>
        /// 多编码
        /// </summary>
        public string MultEntryCode { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
    }
}

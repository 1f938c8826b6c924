using Galbenia.Web.Ajax;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.Application.Common.Dtos
{
    /// <summary>
    /// Per-product promotion values; PID identifies the product they apply to.
    /// </summary>
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class PromotionInfo
    {
        /// <summary>
        /// 商品ID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 促销价 
        /// </summary>
        public decimal PromotionPrice { get; set; }
        /// <summary>
        /// 促销折扣
        /// </summary>
        public decimal PromotionDiscount { get; set; }
        /// <summary>
        /// 零售断档价
        /// </summary>
        public decimal CutOffPrice { get; set; }
    }
}

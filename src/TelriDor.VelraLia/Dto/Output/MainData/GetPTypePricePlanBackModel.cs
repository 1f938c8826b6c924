using TelriDor.VelraLia.Dto.Output;

namespace TelriDor.VelraLia.Dto.Output.MainData
{
    /// <summary>
    /// 获取商品调价方案 输出模型
    /// </summary>
    public class GetPTypePricePlanBackModel
    {
        /// <summary>
        /// 商品ID
        /// </summary>
        public string PID { get; set; }
        /// <summary>
        /// 主单位ID
        /// </summary>
        public string UID { get; set; }
        /// <summary>
        /// 单价
        /// </summary>
        public string UnitPrice { get; set; }
        /// <summary>
        /// 折扣
        /// </summary>
        public string Discount { get; set; }
        /// <summary>
        /// 折后单价
        /// </summary>
        public string DiscountPrice{ get; set; }
        /// <summary>
        /// 税率
        /// </summary>
        public string TaxRate{ get; set; }
        /// <summary>
        /// 含税价格
        /// </summary>
        public string TaxPrice{ get; set; }
        /// <summary>
        /// 跟踪日期
        /// </summary>
        public string TrackTime{ get; set; }
    }
}

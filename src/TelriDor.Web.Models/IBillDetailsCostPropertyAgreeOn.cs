namespace TelriDor.Web.Models
{
    /// <summary>
    /// 单据明细参考成本属性协议
    /// </summary>
    public interface IBillDetailsCostPropertyAgreeOn : IAgreeOn
    {
        /// <summary>
        /// 参考成本的商品序号
        /// </summary>
        int GoodsCostOrder { get; set; }

        /// <summary>
        /// 参考成本的商品货号
        /// </summary>
        string GoodsNumber { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        string ProduceDate { get; set; }

        /// <summary>
        /// 有效期
        /// </summary>
        string ValidDate { get; set; }

        /// <summary>
        /// 是否手动输入成本价
        /// </summary>
        bool IsInputCostPrice { get; set; }

        /// <summary>
        /// 输入的参考成本
        /// </summary>
        decimal InputCostPrice { get; set; }

        /// <summary>
        /// 商品参考成本
        /// </summary>
        decimal? GoodsCostPrice { get; set; }
    }
}

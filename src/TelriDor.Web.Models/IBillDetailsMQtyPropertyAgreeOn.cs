namespace TelriDor.Web.Models
{
    /// <summary>
    /// 单据明细辅助数量属性协议
    /// </summary>
    public interface IBillDetailsMQtyPropertyAgreeOn : IBillDetailsQtyPropertyAgreeOn
    {
        /// <summary>
        /// 商品辅助数量
        /// </summary>
        decimal MQty { get; set; }
        /// <summary>
        /// 商品辅助单位
        /// </summary>
        int MUID { get; set; }
        /// <summary>
        /// 辅助单位折算率
        /// </summary>
        decimal MUnitRate { get; set; }
    }
}

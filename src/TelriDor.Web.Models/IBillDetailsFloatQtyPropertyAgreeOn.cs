namespace TelriDor.Web.Models
{
    /// <summary>
    /// 单据明细浮动单位数量属性协议
    /// </summary>
    public interface IBillDetailsFloatQtyPropertyAgreeOn : IBillDetailsQtyPropertyAgreeOn
    {
        /// <summary>
        /// 商品浮动单位ID
        /// </summary>
        int FloatUID { get; set; }

        /// <summary>
        /// 浮动数量
        /// </summary>
        decimal FloatQty { get; set; }

        /// <summary>
        /// 浮动单位折算率
        /// </summary>
        decimal FloatUnitRate { get; set; }
    }
}

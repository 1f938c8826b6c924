namespace TelriDor.Web.Models
{
    /// <summary>
    /// 单据明细数量属性协议
    /// </summary>
    public interface IBillDetailsQtyPropertyAgreeOn : IAgreeOn
    {
        /// <summary>
        /// 商品数量
        /// </summary>
        decimal Qty { get; set; }
        
        /// <summary>
        /// 商品主单位ID
        /// </summary>
        int UID { get; set; }
    }
}

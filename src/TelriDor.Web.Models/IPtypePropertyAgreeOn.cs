namespace TelriDor.Web.Models
{
    /// <summary>
    /// 商品属性属性协议
    /// </summary>
    /// <remarks>前后台同步</remarks>
    public interface IPtypePropertyAgreeOn
    {
        /// <summary>
        /// 计价方式
        /// </summary>
        int CostingMethod { get; set; }

        /// <summary>
        /// 启用序列号
        /// </summary>
        int IfSerial { get; set; }

        /// <summary>
        /// 序列号长度
        /// </summary>
        int SerialLength { get; set; }

        /// <summary>
        /// 是否服务性商品
        /// </summary>
        bool IsService { get; set; }

        /// <summary>
        /// 是否启用商品编码
        /// </summary>
        bool IfUseGoodsNum { get; set; }
    }
}

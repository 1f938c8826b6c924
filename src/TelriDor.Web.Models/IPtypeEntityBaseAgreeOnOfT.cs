namespace TelriDor.Web.Models
{
    /// <summary>
    /// 商品实体ID和用户编码协议
    /// </summary>
    /// <remarks>前后台同步</remarks>
    public interface IPtypeEntityBaseAgreeOn<PIDType> : IAgreeOn
    {
        /// <summary>
        /// 商品PID
        /// </summary>
        PIDType PID { get; set; }

        /// <summary>
        /// 用户编码
        /// </summary>
        string UserCode { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        string FullName { get; set; }
    }
}

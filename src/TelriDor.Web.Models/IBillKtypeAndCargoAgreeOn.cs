namespace TelriDor.Web.Models
{
    /// <summary>
    /// 单据详细仓库和仓位属性协议
    /// </summary>
    /// <remarks>前后台同步</remarks>
    public interface IBillKtypeAndCargoAgreeOn : IBillKtypeAgreeOn
    {
        /// <summary>
        /// 商品仓位
        /// </summary>
        int? CargoID { get; set; }

        /// <summary>
        /// 商品仓位全程
        /// </summary>
        string CargoFullName { get; set; }
    }
}

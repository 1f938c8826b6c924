namespace TelriDor.Web.Models
{
    /// <summary>
    /// 单据详细出库仓库属性协议
    /// </summary>
    /// <remarks>前后台同步</remarks>
    public interface IBillOutKtypeAgreeOn : IAgreeOn
    {
        /// <summary>
        /// 出库仓库id
        /// </summary>
        int KOutID { get; set; }

        /// <summary>
        /// 出库仓库全名
        /// </summary>
        string KOutFullname { get; set; }
    }
}

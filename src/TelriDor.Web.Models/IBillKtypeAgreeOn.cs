namespace TelriDor.Web.Models
{
    /// <summary>
    /// 单据详细仓库属性协议
    /// </summary>
    /// <remarks>前后台同步</remarks>
    public interface IBillKtypeAgreeOn : IAgreeOn
    {
        /// <summary>
        /// 仓库ID
        /// </summary>
        int KID { get; set; }

        /// <summary>
        /// 仓库全名
        /// </summary>
        string KFullname { get; set; }
    }
}

namespace TelriDor.Web.Models
{
    /// <summary>
    /// 单据详细入库仓库属性协议
    /// </summary>
    /// <remarks>前后台同步</remarks>
    public interface IBillInKtypeAgreeOn : IAgreeOn
    {
        /// <summary>
        /// 入库仓库id
        /// </summary>
        int KInID { get; set; }
        /// <summary>
        /// 入库仓库全名
        /// </summary>
        string KInFullname { get; set; }
    }
}

namespace TelriDor.Web.Models
{
    /// <summary>
    /// 单据明细ID协议
    /// </summary>
    /// <remarks>前后台同步</remarks>
    public interface IBillDetailsIDAgreeOn<TID> : IAgreeOn
    {
        /// <summary>
        /// 明细ID
        /// </summary>
        TID ID { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        long BillNumberID { get; set; }
    }
}

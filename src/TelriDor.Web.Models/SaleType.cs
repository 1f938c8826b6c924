namespace TelriDor.Web.Models
{
    /// <summary>
    /// 销售类型 (a bill's SID) that a source selector offers bills of
    /// </summary>
    public enum SaleType
    {
        /// <summary>
        /// 自制 (the self-made receive bill's sources): 2, the SID that every self-made bill is saved with
        /// </summary>
        SelfMade_KZH = 2
    }
}

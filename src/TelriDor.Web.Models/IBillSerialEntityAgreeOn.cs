namespace TelriDor.Web.Models
{
    /// <summary>
    /// 单据序列号协议
    /// </summary>
    /// <remarks>前后台同步</remarks>
    public interface IBillSerialEntityAgreeOn : IBillDetailsIDAgreeOn<int>
    {
        /// <summary>
        /// 序列号
        /// </summary>
        string Serial { get; set; }

        /// <summary>
        /// Free-text remarks attached to the serial number row.
        /// </summary>
        string Remarks1 { get; set; }

        string Remarks2 { get; set; }

        /// <summary>
        /// 行号: the serial rows of the bill are bound to the detail by it (their BillDetailID)
        /// </summary>
        int ShowOrder { get; set; }
    }
}

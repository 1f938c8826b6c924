namespace TelriDor.Web.Models
{
    /// <summary>
    /// 单据明细ID协议, with an int detail ID.
    /// </summary>
    public interface IBillDetailsIDAgreeOn : IBillDetailsIDAgreeOn<int>
    {
    }
}

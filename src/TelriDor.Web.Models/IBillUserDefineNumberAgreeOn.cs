/*
 * Nullable decimal custom fields Ud16 to Ud25, continuing the numbering after the string slots Ud1
 * to Ud15. This interface does not extend IAgreeOn itself; IBillUserDefineAgreeOn joins it with
 * the string slots.
 */
namespace TelriDor.Web.Models
{
    /// <summary>
    /// 单据详细自定义属性协议(数字)
    /// </summary>
    /// <remarks>前后台同步</remarks>
    public interface IBillUserDefineNumberAgreeOn 
    {
        decimal? BillDIY_Ud16 { get; set; }
        decimal? BillDIY_Ud17 { get; set; }
        decimal? BillDIY_Ud18 { get; set; }
        decimal? BillDIY_Ud19 { get; set; }
        decimal? BillDIY_Ud20 { get; set; }
        decimal? BillDIY_Ud21 { get; set; }
        decimal? BillDIY_Ud22 { get; set; }
        decimal? BillDIY_Ud23 { get; set; }
        decimal? BillDIY_Ud24 { get; set; }
        decimal? BillDIY_Ud25 { get; set; }
    }
}

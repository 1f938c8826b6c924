/*
 * Text custom fields Ud1 to Ud15; going by the summary, dates are kept here as strings too. The
 * shown interfaces number the slots from here on: 16 to 25 are decimals, 26 to 31 are selector
 * ids, 32 is a string, and 33 to 50 are header display fields.
 */
namespace TelriDor.Web.Models
{
    /// <summary>
    /// 单据详细自定义属性协议(日期和字符串)
    /// </summary>
    /// <remarks>前后台同步</remarks>
    public interface IBillUserDefineStringAgreeOn : IAgreeOn
    {
        string BillDIY_Ud1 { get; set; }
        string BillDIY_Ud2 { get; set; }
        string BillDIY_Ud3 { get; set; }
        string BillDIY_Ud4 { get; set; }
        string BillDIY_Ud5 { get; set; }
        string BillDIY_Ud6 { get; set; }
        string BillDIY_Ud7 { get; set; }
        string BillDIY_Ud8 { get; set; }
        string BillDIY_Ud9 { get; set; }
        string BillDIY_Ud10 { get; set; }
        string BillDIY_Ud11 { get; set; }
        string BillDIY_Ud12 { get; set; }
        string BillDIY_Ud13 { get; set; }
        string BillDIY_Ud14 { get; set; }
        string BillDIY_Ud15 { get; set; }
    }
}

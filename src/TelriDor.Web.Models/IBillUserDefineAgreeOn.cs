namespace TelriDor.Web.Models
{
    /// <summary>
    /// 单据详细自定义属性协议(数字和字符串)
    /// </summary>
    /// <remarks>前后台同步</remarks>
    public interface IBillUserDefineAgreeOn : IBillUserDefineStringAgreeOn, IBillUserDefineNumberAgreeOn
    {
        /// <summary>
        /// Bas_Stock
        /// </summary>
        int? BillDIY_Ud26 { get; set; }

        /// <summary>
        /// Bas_Employee
        /// </summary>
        int? BillDIY_Ud27 { get; set; }

        /// <summary>
        /// Bas_Stype
        /// </summary>
        int? BillDIY_Ud28 { get; set; }

        /// <summary>
        /// Bas_Btype
        /// </summary>
        int? BillDIY_Ud29 { get; set; }

        /// <summary>
        /// Bas_Ptype
        /// </summary>
        int? BillDIY_Ud30 { get; set; }

        /// <summary>
        /// Bas_Department
        /// </summary>
        int? BillDIY_Ud31 { get; set; }

        /// <summary>
        /// Fxd_Catalog
        /// </summary>
        string BillDIY_Ud32 { get; set; }
    }
}

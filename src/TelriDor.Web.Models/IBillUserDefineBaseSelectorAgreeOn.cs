namespace TelriDor.Web.Models
{
    /// <summary>
    ///  单据详细自定义属性协议(基础项目选取，全称)
    /// </summary>
    /// <remarks>前后台同步</remarks>
    public interface IBillUserDefineBaseSelectorAgreeOn : IAgreeOn
    {
        /// <summary>
        /// Fullname of Bas_Stock
        /// </summary>
        string BillDIYFullname_Ud26 { get; set; }

        /// <summary>
        /// Fullname of Bas_Employee
        /// </summary>
        string BillDIYFullname_Ud27 { get; set; }

        /// <summary>
        /// Fullname of Bas_Stype
        /// </summary>
        string BillDIYFullname_Ud28 { get; set; }

        /// <summary>
        /// Fullname of Bas_Btype
        /// </summary>
        string BillDIYFullname_Ud29 { get; set; }

        /// <summary>
        /// Fullname of Bas_Ptype
        /// </summary>
        string BillDIYFullname_Ud30 { get; set; }

        /// <summary>
        /// Fullname of Bas_Department
        /// </summary>
        string BillDIYFullname_Ud31 { get; set; }
    }
}

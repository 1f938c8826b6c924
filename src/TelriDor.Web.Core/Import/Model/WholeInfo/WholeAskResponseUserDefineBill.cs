/*
 * Holds a bill's custom fields as plain properties: slots 1–15 as text, 16–25 as nullable
 * decimals, display names for 26–30, and slot 32 as text. Because the decimals are nullable, an
 * empty custom field stays null instead of reading as 0.
 */
namespace TelriDor.Web.Core.Import.Model.WholeInfo
{
    /// <summary>
    /// 调价单自定义项
    /// </summary>
    public class WholeAskResponseUserDefineBill
    {
        #region 自定义项

        public string BillDIY_Ud1 { get; set; }
        public string BillDIY_Ud2 { get; set; }
        public string BillDIY_Ud3 { get; set; }

        public string BillDIY_Ud4 { get; set; }
        public string BillDIY_Ud5 { get; set; }

        public string BillDIY_Ud6 { get; set; }
        public string BillDIY_Ud7 { get; set; }
        public string BillDIY_Ud8 { get; set; }
        public string BillDIY_Ud9 { get; set; }
        public string BillDIY_Ud10 { get; set; }

        public string BillDIY_Ud11 { get; set; }
        public string BillDIY_Ud12 { get; set; }
        public string BillDIY_Ud13 { get; set; }
        public string BillDIY_Ud14 { get; set; }
        public string BillDIY_Ud15 { get; set; }

        /// <summary>
        /// Text must already be converted to a decimal before it is assigned to these slots.
        /// </summary>
        public decimal? BillDIY_Ud16 { get; set; }
        public decimal? BillDIY_Ud17 { get; set; }
        public decimal? BillDIY_Ud18 { get; set; }
        public decimal? BillDIY_Ud19 { get; set; }
        public decimal? BillDIY_Ud20 { get; set; }
        public decimal? BillDIY_Ud21 { get; set; }
        public decimal? BillDIY_Ud22 { get; set; }
        public decimal? BillDIY_Ud23 { get; set; }
        public decimal? BillDIY_Ud24 { get; set; }
        public decimal? BillDIY_Ud25 { get; set; }

        /// <summary>
        /// Only names are kept for 26–30; this class has no numeric ID properties for those slots.
        /// </summary>
        public string BillDIYFullname_Ud26 { get; set; }
        public string BillDIYFullname_Ud27 { get; set; }
        public string BillDIYFullname_Ud28 { get; set; }
        public string BillDIYFullname_Ud29 { get; set; }
        public string BillDIYFullname_Ud30 { get; set; }

        public string BillDIY_Ud32 { get; set; }
        #endregion

    }
}

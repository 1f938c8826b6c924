/*
 * Holds a header's custom field values in DTO form: Ud1 to Ud15 are strings, Ud16 to Ud25 nullable
 * decimals, and Ud32 a string.
 */
namespace TelriDor.Web.Core.Import.Model.WholeInfo
{
    public class WholeAllotUserDefineIndexDto
    {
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
        /// Unlike WholeAllotUserDefineIndex, slots 26 to 30 here are nullable ints named
        /// BillDIY_Ud26 to BillDIY_Ud30, not strings named BillDIYFullname_Ud26 to _Ud30. A copy
        /// that matches members by name and type will leave them unset.
        /// </summary>
        public int? BillDIY_Ud26 { get; set; }
        public int? BillDIY_Ud27 { get; set; }
        public int? BillDIY_Ud28 { get; set; }
        public int? BillDIY_Ud29 { get; set; }
        public int? BillDIY_Ud30 { get; set; }
        /// <summary>
        /// There is no Ud31 member, so Ud32 follows Ud30 directly.
        /// </summary>
        public string BillDIY_Ud32 { get; set; }
    }
}

/*
 * Defines the custom field set that detail row types share, plus fee share lines and their account
 * splits. WholeBuyRequestBillModel and WholeGaterBillModel inherit WholeUserDefineBill.
 * WholeFeeShare holds a nested list of WholeFeeAccount entries.
 */
namespace TelriDor.Web.Core.Import.Model.WholeInfo
{
    /// <summary>
    /// A base type with no constructor logic; every member is a string or a decimal?, so all of
    /// them are null on a new instance.
    /// </summary>
    public class WholeUserDefineBill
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
        public string BillDIYFullname_Ud26 { get; set; }
        public string BillDIYFullname_Ud27 { get; set; }
        public string BillDIYFullname_Ud28 { get; set; }
        public string BillDIYFullname_Ud29 { get; set; }
        public string BillDIYFullname_Ud30 { get; set; }
        public string BillDIY_Ud32 { get; set; }
    }

    public class WholeFeeShare
    {
        public string FeePayType { get; set; }
        public string FeeAInfo { get; set; }
        public string FeeBInfo { get; set; }
        public string FeeAccInfo { get; set; }
        /// <summary>
        /// NTotalFee and NTotalInMoney are non-nullable decimals and read 0 when unset, while the
        /// three ID fields are nullable.
        /// </summary>
        public decimal NTotalFee { get; set; }
        public int? FeeAID { get; set; }
        public int? FeeBID { get; set; }
        public int? FeePayAID { get; set; }
        public decimal NTotalInMoney { get; set; }
        /// <summary>
        /// feeaccountlist is not initialised, so a WholeFeeShare with no account splits may hold
        /// null rather than an empty list.
        /// </summary>
        public System.Collections.Generic.List<WholeFeeAccount> feeaccountlist { get; set; }
    }

    public class WholeFeeAccount
    {
        public string FeeAccInfo { get; set; }
        public int? FeePayAID { get; set; }
        /// <summary>
        /// NFeeTotalInMoney is a non-nullable decimal, so an entry built without it carries 0.
        /// </summary>
        public decimal NFeeTotalInMoney { get; set; }
    }
}

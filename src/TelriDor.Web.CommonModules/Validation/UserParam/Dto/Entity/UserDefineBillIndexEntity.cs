/*
 * Holds the header-level user-defined values of one bill, with keys sent to the front end starting
 * lowercase. It shares the bill number ID, bill type and slots 1 to 32 with
 * UserDefineBillDetailEntity, using the same type for each slot range. It has no row ID, in-or-out
 * flag, row index or FullName strings. In their place it adds eighteen string slots, numbered 33
 * to 50, under a BillDisplay prefix. UserDefineBillIndexDto names it as its map target.
 */
namespace TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity
{
    using Galbenia.Web.Ajax;
    using TelriDor.Web.Models;

    [EntityClass(LowerCaseKey = true)]//配置前端key首字母小写
    public class UserDefineBillIndexEntity
    {
        /// <summary>
        /// Non-nullable here, while UserDefineBillIndexDto holds the same value as a nullable long
        /// under the name BillNumberId.
        /// </summary>
        public long BillNumberID { get; set; }
        public BillType BillType { get; set; }

        /// <summary>
        /// Strings for slots 1 to 15; slot 32 is a string too.
        /// </summary>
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
        /// Nullable decimals for slots 16 to 25, so a missing number stays null rather than 0.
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
        /// Slots 26 to 31 are non-nullable ints, so a missing value reads 0; unlike the detail
        /// entity, no FullName strings are paired with them here.
        /// </summary>
        public int BillDIY_Ud26 { get; set; }
        public int BillDIY_Ud27 { get; set; }
        public int BillDIY_Ud28 { get; set; }
        public int BillDIY_Ud29 { get; set; }
        public int BillDIY_Ud30 { get; set; }
        public int BillDIY_Ud31 { get; set; }
        public string BillDIY_Ud32 { get; set; }

        /// <summary>
        /// BillDisplay numbering picks up at 33 right after slot 32, so the two prefixes together
        /// cover 1 to 50 with no gap or overlap; the detail entity stops at 32.
        /// </summary>
        public string BillDisplay_Ud33 { get; set; }
        public string BillDisplay_Ud34 { get; set; }
        public string BillDisplay_Ud35 { get; set; }
        public string BillDisplay_Ud36 { get; set; }
        public string BillDisplay_Ud37 { get; set; }
        public string BillDisplay_Ud38 { get; set; }
        public string BillDisplay_Ud39 { get; set; }
        public string BillDisplay_Ud40 { get; set; }
        public string BillDisplay_Ud41 { get; set; }
        public string BillDisplay_Ud42 { get; set; }
        public string BillDisplay_Ud43 { get; set; }
        public string BillDisplay_Ud44 { get; set; }
        public string BillDisplay_Ud45 { get; set; }
        public string BillDisplay_Ud46 { get; set; }
        public string BillDisplay_Ud47 { get; set; }
        public string BillDisplay_Ud48 { get; set; }
        public string BillDisplay_Ud49 { get; set; }
        public string BillDisplay_Ud50 { get; set; }
    }


}

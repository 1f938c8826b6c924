/*
 * Holds one row of user-defined values for a bill, keyed by BillNumberId, BillType and Id, with no
 * behaviour of its own. Fifty numbered slots follow: string slots 1 to 15 and 32, nullable decimal
 * slots 16 to 25, int slots 26 to 31 each paired with a Fullname string of the same number, and
 * string display slots 33 to 50. BillType and InOrOut are plain ints here, unlike the BillType
 * enum used by the query DTOs.
 */
#region 自定义 引用的命名空间


#endregion

namespace TelriDor.Web.BillPublicService.UserDefine
{
    public class BillUserDefineEntity
    {
        public long BillNumberId { get; set; }
        
        public int BillType { get; set; }
        
        public int Id { get; set; }
        
        public int InOrOut { get; set; }
        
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
        /// Nullable, so an unset decimal slot stays null and can be told apart from an entered
        /// zero; this holds for slots 16 to 25.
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
        /// Int slots 26 to 30 are not nullable, so an unset slot reads as 0; each has a
        /// BillDIYFullname string with the same number declared below.
        /// </summary>
        public int BillDIY_Ud26 { get; set; }
        
        public int BillDIY_Ud27 { get; set; }
        
        public int BillDIY_Ud28 { get; set; }
        
        public int BillDIY_Ud29 { get; set; }
        
        public int BillDIY_Ud30 { get; set; }
        
        public string BillDIYFullname_Ud26 { get; set; }
        
        public string BillDIYFullname_Ud27 { get; set; }
        
        public string BillDIYFullname_Ud28 { get; set; }
        
        public string BillDIYFullname_Ud29 { get; set; }
        
        public string BillDIYFullname_Ud30 { get; set; }
        
        /// <summary>
        /// Slot 31 keeps the same int plus Fullname pairing as slots 26 to 30 but is declared after
        /// their Fullname properties.
        /// </summary>
        public int BillDIY_Ud31 { get; set; }
        
        public string BillDIYFullname_Ud31 { get; set; }
        
        public string BillDIY_Ud32 { get; set; }
        
        /// <summary>
        /// Slots 33 to 50 use the BillDisplay prefix instead of BillDIY and are all strings.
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

/*
 * Defines the _In-suffixed half of the user-defined field set. WholePacketUserDefineIndexDto
 * inherits this half and mirrors it with unsuffixed copies. The class has no declared base,
 * constructor or methods, only auto-properties: 50 strings, 30 nullable decimals, 35 nullable int
 * ids, 35 FullName strings matched to those ids by number, 10 more strings and the int InOrOut_In.
 * Filling one half does not fill the other, so the two sets can hold different values for the same
 * number.
 */
namespace TelriDor.Web.Core.Import.Model.WholeInfo
{
    /// <summary>
    /// A property added here also appears on the derived class, which then has it only in _In form
    /// unless a twin is declared there.
    /// </summary>
    public class WholePacketUserDefineIndexDto_In
    {
        /// <summary>
        /// Strings 1 to 15 with the _In suffix, null by default.
        /// </summary>
        public string BillDIY_Ud1_In { get; set; }
        public string BillDIY_Ud2_In { get; set; }
        public string BillDIY_Ud3_In { get; set; }
        public string BillDIY_Ud4_In { get; set; }
        public string BillDIY_Ud5_In { get; set; }
        public string BillDIY_Ud6_In { get; set; }
        public string BillDIY_Ud7_In { get; set; }
        public string BillDIY_Ud8_In { get; set; }
        public string BillDIY_Ud9_In { get; set; }
        public string BillDIY_Ud10_In { get; set; }
        public string BillDIY_Ud11_In { get; set; }
        public string BillDIY_Ud12_In { get; set; }
        public string BillDIY_Ud13_In { get; set; }
        public string BillDIY_Ud14_In { get; set; }
        public string BillDIY_Ud15_In { get; set; }
        /// <summary>
        /// Strings resume at 100 and end at 134, giving 35 here and 50 text fields before the
        /// decimals.
        /// </summary>
        public string BillDIY_Ud100_In { get; set; }
        public string BillDIY_Ud101_In { get; set; }
        public string BillDIY_Ud102_In { get; set; }
        public string BillDIY_Ud103_In { get; set; }
        public string BillDIY_Ud104_In { get; set; }
        public string BillDIY_Ud105_In { get; set; }
        public string BillDIY_Ud106_In { get; set; }
        public string BillDIY_Ud107_In { get; set; }
        public string BillDIY_Ud108_In { get; set; }
        public string BillDIY_Ud109_In { get; set; }
        public string BillDIY_Ud110_In { get; set; }
        public string BillDIY_Ud111_In { get; set; }
        public string BillDIY_Ud112_In { get; set; }
        public string BillDIY_Ud113_In { get; set; }
        public string BillDIY_Ud114_In { get; set; }
        public string BillDIY_Ud115_In { get; set; }
        public string BillDIY_Ud116_In { get; set; }
        public string BillDIY_Ud117_In { get; set; }
        public string BillDIY_Ud118_In { get; set; }
        public string BillDIY_Ud119_In { get; set; }
        public string BillDIY_Ud120_In { get; set; }
        public string BillDIY_Ud121_In { get; set; }
        public string BillDIY_Ud122_In { get; set; }
        public string BillDIY_Ud123_In { get; set; }
        public string BillDIY_Ud124_In { get; set; }
        public string BillDIY_Ud125_In { get; set; }
        public string BillDIY_Ud126_In { get; set; }
        public string BillDIY_Ud127_In { get; set; }
        public string BillDIY_Ud128_In { get; set; }
        public string BillDIY_Ud129_In { get; set; }
        public string BillDIY_Ud130_In { get; set; }
        public string BillDIY_Ud131_In { get; set; }
        public string BillDIY_Ud132_In { get; set; }
        public string BillDIY_Ud133_In { get; set; }
        public string BillDIY_Ud134_In { get; set; }
        /// <summary>
        /// Decimals 16 to 25 are decimal?, so an absent value stays null instead of becoming 0.
        /// </summary>
        public decimal? BillDIY_Ud16_In { get; set; }
        public decimal? BillDIY_Ud17_In { get; set; }
        public decimal? BillDIY_Ud18_In { get; set; }
        public decimal? BillDIY_Ud19_In { get; set; }
        public decimal? BillDIY_Ud20_In { get; set; }
        public decimal? BillDIY_Ud21_In { get; set; }
        public decimal? BillDIY_Ud22_In { get; set; }
        public decimal? BillDIY_Ud23_In { get; set; }
        public decimal? BillDIY_Ud24_In { get; set; }
        public decimal? BillDIY_Ud25_In { get; set; }
        /// <summary>
        /// Decimals 200 to 219, twenty more, for 30 decimal fields in all.
        /// </summary>
        public decimal? BillDIY_Ud200_In { get; set; }
        public decimal? BillDIY_Ud201_In { get; set; }
        public decimal? BillDIY_Ud202_In { get; set; }
        public decimal? BillDIY_Ud203_In { get; set; }
        public decimal? BillDIY_Ud204_In { get; set; }
        public decimal? BillDIY_Ud205_In { get; set; }
        public decimal? BillDIY_Ud206_In { get; set; }
        public decimal? BillDIY_Ud207_In { get; set; }
        public decimal? BillDIY_Ud208_In { get; set; }
        public decimal? BillDIY_Ud209_In { get; set; }
        public decimal? BillDIY_Ud210_In { get; set; }
        public decimal? BillDIY_Ud211_In { get; set; }
        public decimal? BillDIY_Ud212_In { get; set; }
        public decimal? BillDIY_Ud213_In { get; set; }
        public decimal? BillDIY_Ud214_In { get; set; }
        public decimal? BillDIY_Ud215_In { get; set; }
        public decimal? BillDIY_Ud216_In { get; set; }
        public decimal? BillDIY_Ud217_In { get; set; }
        public decimal? BillDIY_Ud218_In { get; set; }
        public decimal? BillDIY_Ud219_In { get; set; }
        /// <summary>
        /// Each id group is five int? values followed by five FullName strings with the same
        /// numbers; for example, BillDIY_Ud300_In goes with BillDIYFullName_Ud300_In.
        /// </summary>
        public int? BillDIY_Ud26_In { get; set; }
        public int? BillDIY_Ud300_In { get; set; }
        public int? BillDIY_Ud301_In { get; set; }
        public int? BillDIY_Ud302_In { get; set; }
        public int? BillDIY_Ud303_In { get; set; }
        /// <summary>
        /// The names are separate strings: setting an id does not set its name, and the reverse
        /// also holds.
        /// </summary>
        public string BillDIYFullName_Ud26_In { get; set; }
        public string BillDIYFullName_Ud300_In { get; set; }
        public string BillDIYFullName_Ud301_In { get; set; }
        public string BillDIYFullName_Ud302_In { get; set; }
        public string BillDIYFullName_Ud303_In { get; set; }
        /// <summary>
        /// Group for 27 and the 310 to 313 block; the 320s, 330s and 340s groups that follow repeat
        /// this layout with 28, 29 and 30.
        /// </summary>
        public int? BillDIY_Ud27_In { get; set; }
        public int? BillDIY_Ud310_In { get; set; }
        public int? BillDIY_Ud311_In { get; set; }
        public int? BillDIY_Ud312_In { get; set; }
        public int? BillDIY_Ud313_In { get; set; }
        public string BillDIYFullName_Ud27_In { get; set; }
        public string BillDIYFullName_Ud310_In { get; set; }
        public string BillDIYFullName_Ud311_In { get; set; }
        public string BillDIYFullName_Ud312_In { get; set; }
        public string BillDIYFullName_Ud313_In { get; set; }
        public int? BillDIY_Ud28_In { get; set; }
        public int? BillDIY_Ud320_In { get; set; }
        public int? BillDIY_Ud321_In { get; set; }
        public int? BillDIY_Ud322_In { get; set; }
        public int? BillDIY_Ud323_In { get; set; }
        public string BillDIYFullName_Ud28_In { get; set; }
        public string BillDIYFullName_Ud320_In { get; set; }
        public string BillDIYFullName_Ud321_In { get; set; }
        public string BillDIYFullName_Ud322_In { get; set; }
        public string BillDIYFullName_Ud323_In { get; set; }
        public int? BillDIY_Ud29_In { get; set; }
        public int? BillDIY_Ud330_In { get; set; }
        public int? BillDIY_Ud331_In { get; set; }
        public int? BillDIY_Ud332_In { get; set; }
        public int? BillDIY_Ud333_In { get; set; }
        public string BillDIYFullName_Ud29_In { get; set; }
        public string BillDIYFullName_Ud330_In { get; set; }
        public string BillDIYFullName_Ud331_In { get; set; }
        public string BillDIYFullName_Ud332_In { get; set; }
        public string BillDIYFullName_Ud333_In { get; set; }
        public int? BillDIY_Ud30_In { get; set; }
        public int? BillDIY_Ud340_In { get; set; }
        public int? BillDIY_Ud341_In { get; set; }
        public int? BillDIY_Ud342_In { get; set; }
        public int? BillDIY_Ud343_In { get; set; }
        public string BillDIYFullName_Ud30_In { get; set; }
        public string BillDIYFullName_Ud340_In { get; set; }
        public string BillDIYFullName_Ud341_In { get; set; }
        public string BillDIYFullName_Ud342_In { get; set; }
        public string BillDIYFullName_Ud343_In { get; set; }
        /// <summary>
        /// The only group with no two-digit id: five ids, 350 to 354.
        /// </summary>
        public int? BillDIY_Ud350_In { get; set; }
        public int? BillDIY_Ud351_In { get; set; }
        public int? BillDIY_Ud352_In { get; set; }
        public int? BillDIY_Ud353_In { get; set; }
        public int? BillDIY_Ud354_In { get; set; }
        public string BillDIYFullName_Ud350_In { get; set; }
        public string BillDIYFullName_Ud351_In { get; set; }
        public string BillDIYFullName_Ud352_In { get; set; }
        public string BillDIYFullName_Ud353_In { get; set; }
        public string BillDIYFullName_Ud354_In { get; set; }
        /// <summary>
        /// Group for 31 and 360 to 363, the last id group.
        /// </summary>
        public int? BillDIY_Ud31_In { get; set; }
        public int? BillDIY_Ud360_In { get; set; }
        public int? BillDIY_Ud361_In { get; set; }
        public int? BillDIY_Ud362_In { get; set; }
        public int? BillDIY_Ud363_In { get; set; }
        public string BillDIYFullName_Ud31_In { get; set; }
        public string BillDIYFullName_Ud360_In { get; set; }
        public string BillDIYFullName_Ud361_In { get; set; }
        public string BillDIYFullName_Ud362_In { get; set; }
        public string BillDIYFullName_Ud363_In { get; set; }
        /// <summary>
        /// Trailing text: 32, then 500 to 508.
        /// </summary>
        public string BillDIY_Ud32_In { get; set; }
        public string BillDIY_Ud500_In { get; set; }
        public string BillDIY_Ud501_In { get; set; }
        public string BillDIY_Ud502_In { get; set; }
        public string BillDIY_Ud503_In { get; set; }
        public string BillDIY_Ud504_In { get; set; }
        public string BillDIY_Ud505_In { get; set; }
        public string BillDIY_Ud506_In { get; set; }
        public string BillDIY_Ud507_In { get; set; }
        public string BillDIY_Ud508_In { get; set; }
        /// <summary>
        /// A non-nullable int, so it is 0 until assigned; the derived class declares InOrOut
        /// alongside it.
        /// </summary>
        public int InOrOut_In { get; set; }
    }
}

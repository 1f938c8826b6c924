/*
 * Carries one record's user-defined fields in two sets of the same shape. The base class supplies
 * the copies suffixed _In, and this class adds the unsuffixed ones, with matching names and types
 * pair by pair. Each set has text fields, nullable decimals, nullable int ids paired by number
 * with FullName strings, a second text block and a non-nullable InOrOut int. There is no logic,
 * only get and set, so nothing keeps the two sets, or an id and its name, in step.
 */
namespace TelriDor.Web.Core.Import.Model.WholeInfo
{
    /// <summary>
    /// Inheriting rather than nesting puts both sets on one flat object; for example, BillDIY_Ud1
    /// and BillDIY_Ud1_In sit side by side as top-level properties.
    /// </summary>
    public class WholePacketUserDefineIndexDto : WholePacketUserDefineIndexDto_In
    {
        /// <summary>
        /// First text block: numbers 1 to 15, continued from 100 to 134 below, for 50 string
        /// properties in all, each null until set.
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
        /// Text numbering jumps from 15 to 100 here and runs to 134. Numbers 16 to 32 are used
        /// further down by decimal, int and text fields.
        /// </summary>
        public string BillDIY_Ud100 { get; set; }
        public string BillDIY_Ud101 { get; set; }
        public string BillDIY_Ud102 { get; set; }
        public string BillDIY_Ud103 { get; set; }
        public string BillDIY_Ud104 { get; set; }
        public string BillDIY_Ud105 { get; set; }
        public string BillDIY_Ud106 { get; set; }
        public string BillDIY_Ud107 { get; set; }
        public string BillDIY_Ud108 { get; set; }
        public string BillDIY_Ud109 { get; set; }
        public string BillDIY_Ud110 { get; set; }
        public string BillDIY_Ud111 { get; set; }
        public string BillDIY_Ud112 { get; set; }
        public string BillDIY_Ud113 { get; set; }
        public string BillDIY_Ud114 { get; set; }
        public string BillDIY_Ud115 { get; set; }
        public string BillDIY_Ud116 { get; set; }
        public string BillDIY_Ud117 { get; set; }
        public string BillDIY_Ud118 { get; set; }
        public string BillDIY_Ud119 { get; set; }
        public string BillDIY_Ud120 { get; set; }
        public string BillDIY_Ud121 { get; set; }
        public string BillDIY_Ud122 { get; set; }
        public string BillDIY_Ud123 { get; set; }
        public string BillDIY_Ud124 { get; set; }
        public string BillDIY_Ud125 { get; set; }
        public string BillDIY_Ud126 { get; set; }
        public string BillDIY_Ud127 { get; set; }
        public string BillDIY_Ud128 { get; set; }
        public string BillDIY_Ud129 { get; set; }
        public string BillDIY_Ud130 { get; set; }
        public string BillDIY_Ud131 { get; set; }
        public string BillDIY_Ud132 { get; set; }
        public string BillDIY_Ud133 { get; set; }
        public string BillDIY_Ud134 { get; set; }
        /// <summary>
        /// Nullable decimals 16 to 25, extended by 200 to 219, for 30 in all. Null tells an unset
        /// amount apart from an entered 0.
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
        /// Second decimal range; like the first, every value starts as null.
        /// </summary>
        public decimal? BillDIY_Ud200 { get; set; }
        public decimal? BillDIY_Ud201 { get; set; }
        public decimal? BillDIY_Ud202 { get; set; }
        public decimal? BillDIY_Ud203 { get; set; }
        public decimal? BillDIY_Ud204 { get; set; }
        public decimal? BillDIY_Ud205 { get; set; }
        public decimal? BillDIY_Ud206 { get; set; }
        public decimal? BillDIY_Ud207 { get; set; }
        public decimal? BillDIY_Ud208 { get; set; }
        public decimal? BillDIY_Ud209 { get; set; }
        public decimal? BillDIY_Ud210 { get; set; }
        public decimal? BillDIY_Ud211 { get; set; }
        public decimal? BillDIY_Ud212 { get; set; }
        public decimal? BillDIY_Ud213 { get; set; }
        public decimal? BillDIY_Ud214 { get; set; }
        public decimal? BillDIY_Ud215 { get; set; }
        public decimal? BillDIY_Ud216 { get; set; }
        public decimal? BillDIY_Ud217 { get; set; }
        public decimal? BillDIY_Ud218 { get; set; }
        public decimal? BillDIY_Ud219 { get; set; }
        /// <summary>
        /// The id groups follow one pattern: a two-digit id plus four ids in a 300s block (here 26
        /// with 300 to 303), then FullName strings with the same numbers.
        /// </summary>
        public int? BillDIY_Ud26 { get; set; }
        public int? BillDIY_Ud300 { get; set; }
        public int? BillDIY_Ud301 { get; set; }
        public int? BillDIY_Ud302 { get; set; }
        public int? BillDIY_Ud303 { get; set; }
        /// <summary>
        /// Name strings for the ids just above, matched only by number; for example,
        /// BillDIYFullName_Ud301 goes with BillDIY_Ud301.
        /// </summary>
        public string BillDIYFullName_Ud26 { get; set; }
        public string BillDIYFullName_Ud300 { get; set; }
        public string BillDIYFullName_Ud301 { get; set; }
        public string BillDIYFullName_Ud302 { get; set; }
        public string BillDIYFullName_Ud303 { get; set; }
        /// <summary>
        /// 27 pairs with the 310 to 313 block, and the tens continue: 28 with the 320s, 29 with the
        /// 330s, 30 with the 340s.
        /// </summary>
        public int? BillDIY_Ud27 { get; set; }
        public int? BillDIY_Ud310 { get; set; }
        public int? BillDIY_Ud311 { get; set; }
        public int? BillDIY_Ud312 { get; set; }
        public int? BillDIY_Ud313 { get; set; }
        public string BillDIYFullName_Ud27 { get; set; }
        public string BillDIYFullName_Ud310 { get; set; }
        public string BillDIYFullName_Ud311 { get; set; }
        public string BillDIYFullName_Ud312 { get; set; }
        public string BillDIYFullName_Ud313 { get; set; }
        public int? BillDIY_Ud28 { get; set; }
        public int? BillDIY_Ud320 { get; set; }
        public int? BillDIY_Ud321 { get; set; }
        public int? BillDIY_Ud322 { get; set; }
        public int? BillDIY_Ud323 { get; set; }
        public string BillDIYFullName_Ud28 { get; set; }
        public string BillDIYFullName_Ud320 { get; set; }
        public string BillDIYFullName_Ud321 { get; set; }
        public string BillDIYFullName_Ud322 { get; set; }
        public string BillDIYFullName_Ud323 { get; set; }
        /// <summary>
        /// The ids are int?, so a missing id stays null instead of reading as 0.
        /// </summary>
        public int? BillDIY_Ud29 { get; set; }
        public int? BillDIY_Ud330 { get; set; }
        public int? BillDIY_Ud331 { get; set; }
        public int? BillDIY_Ud332 { get; set; }
        public int? BillDIY_Ud333 { get; set; }
        public string BillDIYFullName_Ud29 { get; set; }
        public string BillDIYFullName_Ud330 { get; set; }
        public string BillDIYFullName_Ud331 { get; set; }
        public string BillDIYFullName_Ud332 { get; set; }
        public string BillDIYFullName_Ud333 { get; set; }
        public int? BillDIY_Ud30 { get; set; }
        public int? BillDIY_Ud340 { get; set; }
        public int? BillDIY_Ud341 { get; set; }
        public int? BillDIY_Ud342 { get; set; }
        public int? BillDIY_Ud343 { get; set; }
        public string BillDIYFullName_Ud30 { get; set; }
        public string BillDIYFullName_Ud340 { get; set; }
        public string BillDIYFullName_Ud341 { get; set; }
        public string BillDIYFullName_Ud342 { get; set; }
        public string BillDIYFullName_Ud343 { get; set; }
        /// <summary>
        /// This group breaks the pattern: five ids in the 350s (350 to 354) and no two-digit id,
        /// placed between the groups for 30 and 31.
        /// </summary>
        public int? BillDIY_Ud350 { get; set; }
        public int? BillDIY_Ud351 { get; set; }
        public int? BillDIY_Ud352 { get; set; }
        public int? BillDIY_Ud353 { get; set; }
        public int? BillDIY_Ud354 { get; set; }
        public string BillDIYFullName_Ud350 { get; set; }
        public string BillDIYFullName_Ud351 { get; set; }
        public string BillDIYFullName_Ud352 { get; set; }
        public string BillDIYFullName_Ud353 { get; set; }
        public string BillDIYFullName_Ud354 { get; set; }
        /// <summary>
        /// Last id group: 31 with 360 to 363, giving 35 ids and 35 names across the seven groups.
        /// </summary>
        public int? BillDIY_Ud31 { get; set; }
        public int? BillDIY_Ud360 { get; set; }
        public int? BillDIY_Ud361 { get; set; }
        public int? BillDIY_Ud362 { get; set; }
        public int? BillDIY_Ud363 { get; set; }
        public string BillDIYFullName_Ud31 { get; set; }
        public string BillDIYFullName_Ud360 { get; set; }
        public string BillDIYFullName_Ud361 { get; set; }
        public string BillDIYFullName_Ud362 { get; set; }
        public string BillDIYFullName_Ud363 { get; set; }
        /// <summary>
        /// Final text block: 32 followed by 500 to 508, ten strings.
        /// </summary>
        public string BillDIY_Ud32 { get; set; }
        public string BillDIY_Ud500 { get; set; }
        public string BillDIY_Ud501 { get; set; }
        public string BillDIY_Ud502 { get; set; }
        public string BillDIY_Ud503 { get; set; }
        public string BillDIY_Ud504 { get; set; }
        public string BillDIY_Ud505 { get; set; }
        public string BillDIY_Ud506 { get; set; }
        public string BillDIY_Ud507 { get; set; }
        public string BillDIY_Ud508 { get; set; }
        /// <summary>
        /// A plain int rather than a nullable one, so it reads 0 when never set, unlike the
        /// nullable and string fields above.
        /// </summary>
        public int InOrOut { get; set; }

    }
}

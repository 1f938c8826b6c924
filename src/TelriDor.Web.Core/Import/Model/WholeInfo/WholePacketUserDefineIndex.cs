/*
 * Holds one flat record of 126 settable values of four kinds, plus everything inherited from
 * WholePacketUserDefineIndex_In, so one instance carries a plain set and an _In-suffixed set side
 * by side. Free-text values are strings, numeric ones are nullable decimals so an unset value
 * stays null rather than 0, and the BillDIYFullName group holds further strings. There is no
 * behaviour: callers fill and read the properties by name, and the only default is InOrOut, which
 * starts at 1.
 */
using System;

namespace TelriDor.Web.Core.Import.Model.WholeInfo
{
    /// <summary>
    /// Derives from WholePacketUserDefineIndex_In, whose properties carry the same names with an
    /// _In suffix. The two sets are separate storage, so writing BillDIY_Ud1 leaves BillDIY_Ud1_In
    /// untouched.
    /// </summary>
    public class WholePacketUserDefineIndex : WholePacketUserDefineIndex_In
    {
        /// <summary>
        /// String values come in two numbered runs, Ud1 to Ud15 and Ud100 to Ud134, 50 properties
        /// in all; numbers 16 to 32 belong to the decimal and full-name groups below.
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
        /// Nullable decimals in two runs, Ud16 to Ud25 and Ud200 to Ud219, 30 properties in all; a
        /// null means no value was set, which a consumer can tell apart from an explicit 0.
        /// </summary>
        public Decimal? BillDIY_Ud16 { get; set; }
        public Decimal? BillDIY_Ud17 { get; set; }
        public Decimal? BillDIY_Ud18 { get; set; }
        public Decimal? BillDIY_Ud19 { get; set; }
        public Decimal? BillDIY_Ud20 { get; set; }
        public Decimal? BillDIY_Ud21 { get; set; }
        public Decimal? BillDIY_Ud22 { get; set; }
        public Decimal? BillDIY_Ud23 { get; set; }
        public Decimal? BillDIY_Ud24 { get; set; }
        public Decimal? BillDIY_Ud25 { get; set; }
        public Decimal? BillDIY_Ud200 { get; set; }
        public Decimal? BillDIY_Ud201 { get; set; }
        public Decimal? BillDIY_Ud202 { get; set; }
        public Decimal? BillDIY_Ud203 { get; set; }
        public Decimal? BillDIY_Ud204 { get; set; }
        public Decimal? BillDIY_Ud205 { get; set; }
        public Decimal? BillDIY_Ud206 { get; set; }
        public Decimal? BillDIY_Ud207 { get; set; }
        public Decimal? BillDIY_Ud208 { get; set; }
        public Decimal? BillDIY_Ud209 { get; set; }
        public Decimal? BillDIY_Ud210 { get; set; }
        public Decimal? BillDIY_Ud211 { get; set; }
        public Decimal? BillDIY_Ud212 { get; set; }
        public Decimal? BillDIY_Ud213 { get; set; }
        public Decimal? BillDIY_Ud214 { get; set; }
        public Decimal? BillDIY_Ud215 { get; set; }
        public Decimal? BillDIY_Ud216 { get; set; }
        public Decimal? BillDIY_Ud217 { get; set; }
        public Decimal? BillDIY_Ud218 { get; set; }
        public Decimal? BillDIY_Ud219 { get; set; }
        /// <summary>
        /// Full-name strings are laid out as a two-digit field followed by its three-digit run:
        /// Ud26 then Ud300 to Ud303, Ud27 then Ud310 to Ud313, and so on up to Ud31 then Ud360 to
        /// Ud363. The Ud350 to Ud354 run has no two-digit field before it, so the group has 35
        /// properties. The selector controls build display-field names of the form billdiyfullname_
        /// plus a lower-cased name, which match these names only when case is ignored.
        /// </summary>
        public string BillDIYFullName_Ud26 { get; set; }
        public string BillDIYFullName_Ud300 { get; set; }
        public string BillDIYFullName_Ud301 { get; set; }
        public string BillDIYFullName_Ud302 { get; set; }
        public string BillDIYFullName_Ud303 { get; set; }
        public string BillDIYFullName_Ud27 { get; set; }
        public string BillDIYFullName_Ud310 { get; set; }
        public string BillDIYFullName_Ud311 { get; set; }
        public string BillDIYFullName_Ud312 { get; set; }
        public string BillDIYFullName_Ud313 { get; set; }
        public string BillDIYFullName_Ud28 { get; set; }
        public string BillDIYFullName_Ud320 { get; set; }
        public string BillDIYFullName_Ud321 { get; set; }
        public string BillDIYFullName_Ud322 { get; set; }
        public string BillDIYFullName_Ud323 { get; set; }
        public string BillDIYFullName_Ud29 { get; set; }
        public string BillDIYFullName_Ud330 { get; set; }
        public string BillDIYFullName_Ud331 { get; set; }
        public string BillDIYFullName_Ud332 { get; set; }
        public string BillDIYFullName_Ud333 { get; set; }
        public string BillDIYFullName_Ud30 { get; set; }
        public string BillDIYFullName_Ud340 { get; set; }
        public string BillDIYFullName_Ud341 { get; set; }
        public string BillDIYFullName_Ud342 { get; set; }
        public string BillDIYFullName_Ud343 { get; set; }
        public string BillDIYFullName_Ud350 { get; set; }
        public string BillDIYFullName_Ud351 { get; set; }
        public string BillDIYFullName_Ud352 { get; set; }
        public string BillDIYFullName_Ud353 { get; set; }
        public string BillDIYFullName_Ud354 { get; set; }
        public string BillDIYFullName_Ud31 { get; set; }
        public string BillDIYFullName_Ud360 { get; set; }
        public string BillDIYFullName_Ud361 { get; set; }
        public string BillDIYFullName_Ud362 { get; set; }
        public string BillDIYFullName_Ud363 { get; set; }
        /// <summary>
        /// The last string run is Ud32 followed by Ud500 to Ud508, 10 properties.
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
        /// Starts at 1 on every new instance. The inherited InOrOut_In has no initializer and so
        /// starts at 0. A mapper that never sets InOrOut leaves 1 in place.
        /// </summary>
        public int InOrOut { get; set; } = 1;
    }
}

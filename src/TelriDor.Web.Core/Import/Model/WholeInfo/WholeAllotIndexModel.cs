/*
 * Holds a document header model together with its detail rows and user-defined values.
 * WholeAllotIndexModel is the header: it keeps its dates, code and type fields as raw strings,
 * holds one WholeAllotUserDefineIndex for the header's custom fields, and has two lists for the
 * details and their custom fields. WholeAllotBillModel is one detail row, which again keeps dates
 * and type fields as strings and quantities and rates as nullable decimals. No type here parses,
 * validates or links rows; that is left to whatever code fills and reads them.
 */
using System.Collections.Generic;
using TelriDor.Web.Core.NumericCalculator;

namespace TelriDor.Web.Core.Import.Model.WholeInfo
{
    //建立类
    //  WholeAllotBillModel
    //      WholeAllotUserDefineBill
    //  WholeAllotIndexModel
    //      WholeAllotUserDefineIndex
    //

    public class WholeAllotBillModel
    {
        /// <summary>
        /// ErrorMsg is the detail row's only error field, while the header uses the name ErrMsg, so
        /// code that gathers messages must read both names.
        /// </summary>
        public string ErrorMsg { get; set; }
        public string KtypeInfo { get; set; }
        public string CargoInfo { get; set; }
        public string OutKtypeInfo { get; set; }
        public string OutCargoInfo { get; set; }
        public string InKtypeInfo { get; set; }
        public string InCargoInfo { get; set; }
        public string PtypeInfo { get; set; }
        public string ItemInfo { get; set; }
        /// <summary>
        /// ProduceDate, ValidDate and ReachDate are strings, so they keep whatever format the
        /// source supplied and the consumer must parse them.
        /// </summary>
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public string GoodsNumber { get; set; }
        public string Serial { get; set; }
        public string UnitInfo { get; set; }
        /// <summary>
        /// IsbasicUnit is a non-nullable int and reads 0 when no value was set.
        /// </summary>
        public int IsbasicUnit { get; set; }
        /// <summary>
        /// MQty and FloatQty are nullable, so a missing quantity stays null rather than becoming 0.
        /// </summary>
        public decimal? MQty { get; set; }
        public decimal? FloatQty { get; set; }
        public string ReachDate { get; set; }
        public decimal? PriceInfo { get; set; }
        public decimal? DiscountExc { get; set; }
        public decimal? TaxExc { get; set; }
        public string IsgiftInfo { get; set; }
        public string Remarks { get; set; }
    }

    /// <summary>
    /// Custom fields for one detail row: Ud1 to Ud15 are strings, Ud16 to Ud25 nullable decimals,
    /// the Fullname slots 26 to 30 strings, and Ud32 a string. There is no Ud31.
    /// </summary>
    public class WholeAllotUserDefineBill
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

    /// <summary>
    /// Header of one document. Its lists are not initialised, so Details and UserDefineDetail are
    /// null until they are assigned.
    /// </summary>
    public class WholeAllotIndexModel
    {
        public string ErrMsg { get; set; }
        /// <summary>
        /// ErrNum and DetailNum are nullable, so null means no count was set, which is distinct
        /// from 0.
        /// </summary>
        public int? ErrNum { get; set; }
        public int? DetailNum { get; set; }
        public string BillDate { get; set; }
        public string BillCode { get; set; }
        public string EtypeInfo { get; set; }
        public string DtypeInfo { get; set; }
        public string KtypeInfo { get; set; }
        public string InKtypeInfo { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public WholeAllotUserDefineIndex UserDefineIndex { get; set; }
        /// <summary>
        /// Details and UserDefineDetail are separate lists, and nothing here ties an entry in one
        /// to an entry in the other, so any pairing is kept by the caller.
        /// </summary>
        public List<WholeAllotBillModel> Details { get; set; }
        /// <summary>
        /// UserDefineDetail is typed as WholeAllotUserDefineIndex, which has the same members as
        /// WholeAllotUserDefineBill.
        /// </summary>
        public List<WholeAllotUserDefineIndex> UserDefineDetail { get; set; }
    }

    /// <summary>
    /// Header custom fields, with the same member names and types as WholeAllotUserDefineBill.
    /// </summary>
    public class WholeAllotUserDefineIndex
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
}

/*
 * Holds one document header together with its detail rows, per-detail custom fields and fee share
 * entries, all as plain settable members with no behaviour. Most dates and type references are raw
 * strings. StartDate and EndDate are already typed as nullable DateTime, which is why System is
 * imported. WholeFeeShare is declared in WholeUserDefineBill.cs, and
 * WholeAskResponseUserDefineIndex is declared below.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.Core.NumericCalculator;

namespace TelriDor.Web.Core.Import.Model.WholeInfo
{
    public class WholeAskResponseIndexModel
    {
        public string ErrMsg { get; set; }
        public int? ErrNum { get; set; }
        public int? DetailNum { get; set; }
        public string BillDate { get; set; }
        public string BillCode { get; set; }
        public string DealBtypeInfo { get; set; }
        public string BtypeInfo { get; set; }
        public string EtypeInfo { get; set; }
        public string DtypeInfo { get; set; }
        public string KtypeInfo { get; set; }
        public string CtypeInfo { get; set; }
        /// <summary>
        /// RateExc and NPreferenceMoney are nullable, so an absent value stays null rather than
        /// becoming 0.
        /// </summary>
        public decimal? RateExc { get; set; }
        public string ReachDate { get; set; }
        /// <summary>
        /// AlertDay is an int? here, while WholeAllotBillModelDto stores AlertDay as decimal?, so
        /// copying between them needs a conversion.
        /// </summary>
        public int? AlertDay { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public decimal? NPreferenceMoney { get; set; }
        public string ARType { get; set; }
        /// <summary>
        /// StartDate and EndDate are nullable DateTime, unlike BillDate and ReachDate, which stay
        /// strings.
        /// </summary>
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public WholeAskResponseUserDefineIndex UserDefineIndex { get; set; }
        public decimal? ChangeMoney { get; set; }
        //子表
        public List<WholeAskResponseBillModel> Details { get; set; }
        public List<WholeAskResponseUserDefineIndex> UserDefineDetail { get; set; }
        public List<WholeFeeShare> FeeSharelist { get; set; }
    }

    /// <summary>
    /// Same members as WholeUserDefineBill: string Ud1 to Ud15, decimal? Ud16 to Ud25, string
    /// Fullname 26 to 30, and Ud32.
    /// </summary>
    public class WholeAskResponseUserDefineIndex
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

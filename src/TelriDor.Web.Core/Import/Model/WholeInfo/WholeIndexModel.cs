/*
 * Defines the general document header model and its header custom fields. WholeIndexModel keeps
 * header values as strings and nullable numbers. It holds lists of WholeBillModel rows,
 * WholeAccount lines, per-detail custom fields and WholeFeeShare entries. WholeUserDefineIndex is
 * wider than the other custom field types because it keeps int? slots 26 to 31 beside the string
 * Fullname slots 26 to 30.
 */
using System.Collections.Generic;
using TelriDor.Web.Core.NumericCalculator;

namespace TelriDor.Web.Core.Import.Model.WholeInfo
{
    //建立类
    //  WholeBillModel
    //      WholeUserDefineBill
    //  WholeIndexModel
    //      WholeUserDefineIndex
    //

    public class WholeIndexModel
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
        public decimal? RateExc { get; set; }
        public string ReachDate { get; set; }
        public int? AlertDay { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public decimal? NPreferenceMoney { get; set; }
        public string RequestDate { get; set; }
        public string SuggestOrderDate { get; set; }
        public WholeUserDefineIndex UserDefineIndex { get; set; }
        public decimal? ChangeMoney { get; set; }
        //子表
        public List<WholeBillModel> Details { get; set; }
        /// <summary>
        /// MultAType, like the other lists, is null until assigned, and each entry pairs an amount
        /// with a name.
        /// </summary>
        public List<WholeAccount> MultAType { get; set; }
        /// <summary>
        /// UserDefineDetail uses the header custom type, so each detail entry also carries InOrOut
        /// and the int? slots.
        /// </summary>
        public List<WholeUserDefineIndex> UserDefineDetail { get; set; }
        public List<WholeFeeShare> FeeSharelist { get; set; }
    }

    public class WholeUserDefineIndex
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
        /// The int? slots 26 to 31 and the string Fullname slots 26 to 30 are independent members,
        /// so setting one does not fill the other.
        /// </summary>
        public int? BillDIY_Ud26 { get; set; }
        public int? BillDIY_Ud27 { get; set; }
        public int? BillDIY_Ud28 { get; set; }
        public int? BillDIY_Ud29 { get; set; }
        public int? BillDIY_Ud30 { get; set; }
        public int? BillDIY_Ud31 { get; set; }
        public string BillDIYFullname_Ud26 { get; set; }
        public string BillDIYFullname_Ud27 { get; set; }
        public string BillDIYFullname_Ud28 { get; set; }
        public string BillDIYFullname_Ud29 { get; set; }
        public string BillDIYFullname_Ud30 { get; set; }
        public string BillDIY_Ud32 { get; set; }
        /// <summary>
        /// InOrOut starts at 1 from its initializer, so a new instance reports 1 rather than 0
        /// until it is assigned.
        /// </summary>
        public int InOrOut { get; set; } = 1;
    }
}

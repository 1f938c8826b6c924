/*
 * WholeIndexModelOther is a header over the shared base that adds ids, an
 * OthderInoutInfo/OtherInOutType pair and a list of WholeBillModelOther rows. Each row carries
 * PID/PtypeInfo, item, cargo and stock-location references and unit ids and rates. It also has two
 * quantity groups (M-prefixed and Float-prefixed), costing members and custom slots 26–30 as
 * decimal?.
 */
using TelriDor.Web.Core;
using TelriDor.Web.Core.Import;
using TelriDor.Web.Core.Import.Model.WholeInfo;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Core.Import.Model.WholeInfo
{
    [Serializable]
    public class WholeIndexModelOther : WholeIndexModelBase
    {
        public int DetailNum { get; set; }
        public int? DealBID { get; set; }
        public int BID { get; set; }
        public int? EID { get; set; }
        public int? KID { get; set; }
        public int? DID { get; set; }
        /// <summary>
        /// OthderInoutInfo (text) and OtherInOutType (int?) sit side by side, and this class does
        /// not keep them in step.
        /// </summary>
        public string OthderInoutInfo { get; set; }
        public int? OtherInOutType { get; set; }
        /// <summary>
        /// Initialized to an empty list, so rows can be appended to a newly created header
        /// directly.
        /// </summary>
        public List<WholeBillModelOther> list = new List<WholeBillModelOther>();
    }

    public class WholeBillModelOther : WholeUserDefineBill
    {
        /// <summary>
        /// ErrMsg and ErrorMsg are two distinct members, so setting one leaves the other unchanged.
        /// </summary>
        public string ErrMsg { get; set; }
        public int? PID { get; set; }
        public int? KID { get; set; }
        public string PtypeInfo { get; set; }
        public string ItemInfo { get; set; }
        public string UnitInfo { get; set; }
        public string KtypeInfo { get; set; }
        public string CargoInfo { get; set; }
        public int? CargoID { get; set; }
        public int? ItemID { get; set; }

        public int? IsBaseUnitID { get; set; }
        public string ErrorMsg { get; set; }
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public string GoodsNumber { get; set; }
        /// <summary>
        /// IsbasicUnit is a non-nullable int that reads 0 when unset, while IsBaseUnitID is int?;
        /// the two are independent.
        /// </summary>
        public int IsbasicUnit { get; set; }
        /// <summary>
        /// FloatQty, FloatUID and FloatUnitRate form one nullable group and MQty, MUID and
        /// MUnitRate another, next to UID. Nothing in this class derives one group from the other.
        /// </summary>
        public decimal? FloatQty { get; set; }
        public int? FloatUID { get; set; }
        public string Serial { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
        public string Remarks { get; set; }
        public int CostingMethod { get; set; }
        public decimal? GoodsCostPrice { get; set; }
        public decimal? ReferCostPrice { get; set; }
        public bool IsService { get; set; }
        public int ItemTypeID { get; set; }
        public decimal? BillDIY_Ud26 { get; set; }
        public decimal? BillDIY_Ud27 { get; set; }
        public decimal? BillDIY_Ud28 { get; set; }
        public decimal? BillDIY_Ud29 { get; set; }
        public decimal? BillDIY_Ud30 { get; set; }
        public decimal? MPrice { get; set; }
        public decimal? Total { get; set; }
        public int? UID { get; set; }
        public int? PBUsercodeID { get; set; }
        public int? MUID { get; set; }
        public decimal? MQty { get; set; }
        public decimal? MUnitRate { get; set; }
        public decimal? FloatUnitRate { get; set; }
    }
}

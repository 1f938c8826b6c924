/*
 * Models a request header and its rows, and marks both types Serializable.
 * WholeBuyRequestIndexModel extends WholeIndexModelBase with integer keys and a list of
 * WholeBuyRequestBillModel rows. Each row extends WholeUserDefineBill, so it carries its custom
 * fields inline rather than in a separate list.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.Core.NumericCalculator;

namespace TelriDor.Web.Core.Import.Model.WholeInfo
{
    [Serializable]
    public class WholeBuyRequestIndexModel : WholeIndexModelBase
    {
        public WholeBuyRequestIndexModel()
        {
        }
        /// <summary>
        /// DetailNum, BillType and BID are non-nullable and read 0 when unset, while DealBID, EID,
        /// KID and DID are nullable.
        /// </summary>
        public int DetailNum { get; set; }
        public int BillType { get; set; }
        public int? DealBID { get; set; }
        public int BID { get; set; }
        public int? EID { get; set; }
        public int? KID { get; set; }
        public int? DID { get; set; }
        /// <summary>
        /// These header dates are strings, and each row keeps its own RequestDateSon and
        /// SuggestOrderDateSon strings.
        /// </summary>
        public string RequestDate { get; set; }
        public string SuggestOrderDate { get; set; }

        /// <summary>
        /// list is a public field, not a property. It starts as an empty list, so it is not null
        /// after construction unless it is reassigned.
        /// </summary>
        public List<WholeBuyRequestBillModel> list = new List<WholeBuyRequestBillModel>();
    }

    [Serializable]
    public class WholeBuyRequestBillModel : WholeUserDefineBill
    {
        public string ErrMsg { get; set; }
        public int? PID { get; set; }
        public string PtypeInfo { get; set; }
        public string ItemInfo { get; set; }
        public int BillType { get; set; }
        public string RequestDateSon { get; set; }
        public string DealBtypeInfoSon { get; set; }
        public string SuggestOrderDateSon { get; set; }
        public string UnitInfo { get; set; }
        public int? ItemID { get; set; }
        public int? IsBaseUnitID { get; set; }
        public string ErrorMsg { get; set; }
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public string GoodsNumber { get; set; }
        public int IsbasicUnit { get; set; }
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

        /// <summary>
        /// These decimal? slots Ud26 to Ud30 sit beside the inherited string slots
        /// BillDIYFullname_Ud26 to _Ud30, so each slot can hold both a number and a name.
        /// </summary>
        public decimal? BillDIY_Ud26 { get; set; }
        public decimal? BillDIY_Ud27 { get; set; }
        public decimal? BillDIY_Ud28 { get; set; }
        public decimal? BillDIY_Ud29 { get; set; }
        public decimal? BillDIY_Ud30 { get; set; }

        public decimal? MPrice { get; set; }
        /// <summary>
        /// Total is stored as given; nothing in this class derives it from MQty and MPrice.
        /// </summary>
        public decimal? Total { get; set; }

        public int? UID { get; set; }
        public int? PBUsercodeID { get; set; }
        public int? MUID { get; set; }
        public decimal? MQty { get; set; }
        public decimal? MUnitRate { get; set; }
        public decimal? FloatUnitRate { get; set; }
    }
}

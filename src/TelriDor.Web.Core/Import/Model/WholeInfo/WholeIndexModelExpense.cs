/*
 * An import header and its rows: WholeIndexModelExpense adds ids, rate and multi-account members
 * to the shared base header and keeps its WholeBillModelExpense rows in list. Both classes are
 * marked [Serializable].
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Import;
using TelriDor.Web.Core.Import.Model.WholeInfo;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Core.Import.Model.WholeInfo
{
    [Serializable]
    public class WholeIndexModelExpense : WholeIndexModelBase
    {
        /// <summary>
        /// IndexId appears on this header model only, not on the Gather or Other headers.
        /// </summary>
        public int IndexId { get; set; }

        public int DetailNum { get; set; }
        public int BID { get; set; }
        public int? EID { get; set; }
        public int? KID { get; set; }
        public int? DealBID { get; set; }
        public int? DID { get; set; }
        public int? CID { get; set; }
        public decimal? Rate { get; set; }
        public int? IsStandardMoney { get; set; }
        public int? calcType { get; set; }
        public bool IfMulAccount { get; set; }
        public int? AID { get; set; }
        public decimal? NPreferenceMoney { get; set; }
        /// <summary>
        /// list is a public field initialized to an empty list, so rows can be added to a new
        /// header without creating the list first.
        /// </summary>
        public List<WholeBillModelExpense> list = new List<WholeBillModelExpense>();
        public List<WholeImportAccount> MultATypeList { get; set; }
    }
    [Serializable]
    public class WholeBillModelExpense : WholeUserDefineBill
    {
        public int RowId { get; set; }
        public string AtemInfo { get; set; }
        public decimal? NTotal { get; set; }
        public decimal? Total { get; set; }
        public string Remarks { get; set; }
        public int AId { get; set; }
        public string VipCode { get; set; }
        public string VipPassword { get; set; }
        public int VipId { get; set; }
        public decimal? BillDIY_Ud26 { get; set; }
        public decimal? BillDIY_Ud27 { get; set; }
        public decimal? BillDIY_Ud28 { get; set; }
        public decimal? BillDIY_Ud29 { get; set; }
        public decimal? BillDIY_Ud30 { get; set; }
        /// <summary>
        /// BillDIY_Ud31 appears only on this row class, as a non-nullable int that reads 0 when
        /// unset, while slots 26–30 here are decimal?.
        /// </summary>
        public int BillDIY_Ud31 { get; set; }
    }
}

/*
 * WholeIndexModelGather and WholeBillModelGather form a header-and-rows import model over the
 * shared base header, and both are marked [Serializable]. The header matches the Expense header
 * minus IndexId, IfMulAccount, AID and MultATypeList, and the rows match the Expense rows minus
 * BillDIY_Ud31.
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
    public class WholeIndexModelGather : WholeIndexModelBase
    {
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
        public decimal? NPreferenceMoney { get; set; }
        /// <summary>
        /// Starts as an empty list, so a new header never has a null row list unless something
        /// reassigns it.
        /// </summary>
        public List<WholeBillModelGather> list = new List<WholeBillModelGather>();
    }
    [Serializable]
    public class WholeBillModelGather : WholeUserDefineBill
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
        /// <summary>
        /// Slots 26–30 are decimal? on these rows, not int? as in WholeUserDefineIndexDto.
        /// </summary>
        public decimal? BillDIY_Ud26 { get; set; }
        public decimal? BillDIY_Ud27 { get; set; }
        public decimal? BillDIY_Ud28 { get; set; }
        public decimal? BillDIY_Ud29 { get; set; }
        public decimal? BillDIY_Ud30 { get; set; }
    }
}

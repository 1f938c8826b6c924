/*
 * Input model for saving or posting an allot-back bill. AllotBackBillEntity carries the header
 * fields that the index procedure receives, together with the detail lines. AllotBackBillDetail
 * extends the shared allot detail base with each line's link to its source allot bill, which the
 * validator checks.
 */
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.AllotModules;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Stocks.AllotBackBill.Domain
{
    public class AllotBackBillEntity
    {
        public long BillNumberId { get; set; }

        public string BillDate { get; set; }

        public string BillCode { get; set; }

        public BillType BillType { get; set; }

        public int EID { get; set; }

        public int KInID { get; set; }

        public int KOutID { get; set; }

        public int DID { get; set; }

        public int SID { get; set; }

        public int Maker { get; set; }

        public int Reviser { get; set; }

        public string ReviserName { get; set; }

        public decimal TotalMoney { get; set; }

        public decimal TotalQty { get; set; }

        public string Explain { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// Draft decides which checks run: for a non-draft bill, the validator reads the first
        /// detail's source bill and compares each line's quantities with its source line.
        /// </summary>
        public bool Draft { get; set; }

        public string FileIDList { get; set; }

        public int Period { get; set; }

        public int ATID { get; set; }

        public List<AllotBackBillDetail> Details { get; set; }
    }

    public class AllotBackBillDetail : AllotBill_DetailsBaseModel
    {
        public int GoodsOrder { get; set; }

        public string GoodsNumber { get; set; }

        public string ProduceDate { get; set; }

        public string ValidDate { get; set; }

        public decimal GoodsCostPrice { get; set; }

        public int SID { get; set; }

        /// <summary>
        /// MoveBillNumberID, MoveBillID and MoveBillType identify the source bill and line, whose
        /// remaining quantities and red-word state the validator queries.
        /// </summary>
        public int MoveBillNumberID { get; set; }

        public int MoveBillID { get; set; }

        public BillType MoveBillType { get; set; }

        public string Serial { get; set; }

        public string Remarks1 { get; set; }

        public string Remarks2 { get; set; }
    }
}

/*
 * Holds one fee row of a loaded self-made profit bill; the index DTO collects these rows in its
 * Fees list. Like the other row types, it stores a RelativeProductRowID and an optional cost.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeProfit.Dtos.LoadBill
{
    public class SelfMadeProfitBillFee_LoadBillDto : BillBase_DetailsModel, IBillDetailsIDAgreeOn<int>
    {
        public String PUserCode { get; set; }

        public String PFullName { get; set; }

        public String UserCode { get; set; }

        public String FullName { get; set; }

        public int BillType { get; set; }

        public int SID { get; set; }

        public int PID { get; set; }

        public int AID { get; set; }

        public decimal Qty { get; set; }

        /// <summary>
        /// Both cost fields may be null, which is not the same as a cost of zero.
        /// </summary>
        public decimal? CostPrice { get; set; }

        public decimal? CostTotal { get; set; }

        public int RelativeProductRowID { get; set; }

        public DateTime? LastEstimateTime { get; set; }


    }
}

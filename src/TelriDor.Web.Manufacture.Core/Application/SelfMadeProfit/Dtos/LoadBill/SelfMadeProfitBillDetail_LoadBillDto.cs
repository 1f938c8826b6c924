/*
 * Holds one raw-material row of a loaded self-made profit bill; the index DTO collects these rows
 * in its Details list. Each row stores identifiers, quantities, an optional cost, BOM origin
 * fields, source-bill fields and a RelativeProductRowID. The product, procedure-flow and fee rows
 * store a RelativeProductRowID as well.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeProfit.Dtos.LoadBill
{
    /// <summary>
    /// Inherits the shared detail fields from BillBase_DetailsModel and declares
    /// IBillDetailsIDAgreeOn with int as its type argument.
    /// </summary>
    public class SelfMadeProfitBillDetail_LoadBillDto : BillBase_DetailsModel, IBillDetailsIDAgreeOn<int>
    {
        public int BillType { get; set; }

        public int SID { get; set; }

        public int PID { get; set; }

        public String PUserCode { get; set; }

        public String PFullName { get; set; }

        public String UserCode { get; set; }

        public String FullName { get; set; }
        public int UID { get; set; }

        public string Unit { get; set; }

        /// <summary>
        /// Qty, LossRate and UseQty are three separate stored values. This type does not derive any
        /// one of them from the others, so whoever fills the row must keep them consistent.
        /// </summary>
        public decimal Qty { get; set; }

        public decimal LossRate { get; set; }

        public decimal UseQty { get; set; }

        /// <summary>
        /// CostPrice and CostTotal are nullable, so a row with no cost carries null rather than 0.
        /// Readers must handle null before doing arithmetic on them.
        /// </summary>
        public decimal? CostPrice { get; set; }

        public decimal? CostTotal { get; set; }

        public int FromBomID { get; set; }

        public int FromBomType { get; set; }

        public DateTime? LastEstimateTime { get; set; }

        public int RelativeProductRowID { get; set; }

        public int FromBillNumberID { get; set; }

        public int FromBillID { get; set; }

        public int FromBillType { get; set; }

        public String PriceSource { get; set; }

        public String MaterialSource { get; set; }

        public int Level { get; set; }


        public decimal ParBomQty { get; set; }


        public decimal BomQty { get; set; }
    }
}

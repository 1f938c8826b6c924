/*
 * Holds one procedure-flow row of a loaded bill; the index DTO collects these rows in its
 * ProcedureFlows list. The class is marked [Serializable] and implements IObjectClone. Compared
 * with the save-side procedure-flow DTO, it adds the product code and name, the source-bill
 * fields, Salary and SalaryHor, and it keeps Hour nullable.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeProfit.Dtos.LoadBill
{

    [Serializable]
    public class SelfMadeProfitBillProcedureFlow_LoadBillDto : BillBase_DetailsModel, IBillDetailsIDAgreeOn<int>, IObjectClone
    {
        public int BillType { get; set; }

        public int SID { get; set; }

        public int PID { get; set; }

        public String PUserCode { get; set; }

        public String PFullName { get; set; }

        public String UserCode { get; set; }

        public String FullName { get; set; }

        public int ProcedureID { get; set; }

        public int PricingType { get; set; }

        public decimal Qty { get; set; }

        /// <summary>
        /// Hour is decimal? here but a plain decimal in SelfMadeProfitBillProcedureFlow_SaveDto. A
        /// null Hour must be replaced with a value before it is copied across.
        /// </summary>
        public decimal? Hour { get; set; }

        public decimal? CostPrice { get; set; }

        public decimal? CostTotal { get; set; }

        public int RelativeProductRowID { get; set; }

        public DateTime? LastEstimateTime { get; set; }

        public int FromBillNumberID { get; set; }

        public int FromBillID { get; set; }

        public int FromBillType { get; set; }

        public int BomID { get; set; }

        public int BomType { get; set; }

        public int ProcedureFlowID { get; set; }

        public String ProcedureSource { get; set; }

        /// <summary>
        /// Salary and SalaryHor exist only on this load-side row. The save DTO has no matching
        /// properties.
        /// </summary>
        public decimal Salary { get; set; }

        public decimal SalaryHor { get; set; }
    }
}

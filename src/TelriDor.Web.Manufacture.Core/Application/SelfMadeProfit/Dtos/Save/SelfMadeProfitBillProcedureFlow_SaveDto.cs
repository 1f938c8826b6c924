/*
 * Holds one procedure-flow row as it is submitted for saving. Its fields are a subset of the
 * load-side row, plus Remarks and row attachment fields. CostPrice and CostTotal are marked
 * [SkipHandler], and no other field in this type is.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeProfit.Dtos.Save
{
    public class SelfMadeProfitBillProcedureFlow_SaveDto : BillBase_DetailsModel, IBillDetailsIDAgreeOn<int>
    {
        public int BillType { get; set; }

        public int SID { get; set; }

        public int PID { get; set; }

        public String UserCode { get; set; }

        public String FullName { get; set; }

        public int ProcedureID { get; set; }

        public int PricingType { get; set; }

        public decimal Qty { get; set; }

        /// <summary>
        /// Hour is a plain decimal here, unlike the nullable Hour on the load DTO.
        /// </summary>
        public decimal Hour { get; set; }

        /// <summary>
        /// Both cost fields carry [SkipHandler], which sets them apart from the rest of the row.
        /// </summary>
        [SkipHandler]
        public decimal? CostPrice { get; set; }

        [SkipHandler]
        public decimal? CostTotal { get; set; }

        public int RelativeProductRowID { get; set; }

        public DateTime? LastEstimateTime { get; set; }

        public String ProcedureSource { get; set; }

        public int BomID { get; set; }

        public int BomType { get; set; }

        public int ProcedureFlowID { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 行附件: the grids' text the row's files describe (DetailGrid) and the uploaded files' id
        /// </summary>
        public string DetailGrid { get; set; }

        public string FileIDList { get; set; }
    }
}

/*
 * Holds one product row as it is submitted for saving. It keeps the identifiers, the quantities,
 * MUnitRate and every price, discount, tax and total variant. It drops the unit names, float unit,
 * PlanQty, head tax and discount, and header copies that the load-side row carries. All eight cost
 * fields are marked [SkipHandler], and the type adds Remarks and row attachment fields.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeProfit.Dtos.Save
{
    public class SelfMadeProfitBillProduct_SaveDto : BillBase_DetailsModel, IBillDetailsIDAgreeOn<int>
    {
        public int BillType { get; set; }

        public int SID { get; set; }

        public int FromBillNumberID { get; set; }

        public int FromBillID { get; set; }

        public int FromBillType { get; set; }

        public int BomID { get; set; }

        public int BomType { get; set; }

        public int PID { get; set; }

        public String UserCode { get; set; }

        public String FullName { get; set; }

        public int UID { get; set; }

        public int MUID { get; set; }

        /// <summary>
        /// MUnitRate is kept, but the unit-name strings are not. Any unit shown to the user has to
        /// be looked up again from UID and MUID.
        /// </summary>
        public decimal MUnitRate { get; set; }

        public decimal Qty { get; set; }

        public decimal MQty { get; set; }

        /// <summary>
        /// Each of the eight cost fields, from the material, procedure and fee parts through to the
        /// overall CostPrice and CostTotal, is marked [SkipHandler].
        /// </summary>
        [SkipHandler]
        public decimal? MaterialCostPrice { get; set; }

        [SkipHandler]
        public decimal? MaterialCostTotal { get; set; }

        [SkipHandler]
        public decimal? ProcedureCostPrice { get; set; }

        [SkipHandler]
        public decimal? ProcedureCostTotal { get; set; }

        [SkipHandler]
        public decimal? FeeCostPrice { get; set; }

        [SkipHandler]
        public decimal? FeeCostTotal { get; set; }

        [SkipHandler]
        public decimal? CostPrice { get; set; }

        [SkipHandler]
        public decimal? CostTotal { get; set; }

        /// <summary>
        /// Prices and totals are stored exactly as submitted. This type does not check them against
        /// Qty or against one another.
        /// </summary>
        public decimal Price { get; set; }

        public decimal MPrice { get; set; }

        public decimal NPrice { get; set; }

        public decimal NMPrice { get; set; }

        public decimal Total { get; set; }

        public decimal NTotal { get; set; }

        public decimal Tax { get; set; }

        public decimal Discount { get; set; }

        public decimal DiscountPrice { get; set; }

        public decimal MDiscountPrice { get; set; }

        public decimal NDiscountPrice { get; set; }

        public decimal NMDiscountPrice { get; set; }

        public decimal DiscountTotal { get; set; }

        public decimal NDiscountTotal { get; set; }

        public decimal TaxPrice { get; set; }

        public decimal MTaxPrice { get; set; }

        public decimal NTaxPrice { get; set; }

        public decimal NMTaxPrice { get; set; }

        public decimal TaxTotal { get; set; }

        public decimal NTaxTotal { get; set; }

        public decimal TaxMoney { get; set; }

        public decimal NTaxMoney { get; set; }

        public decimal Profit { get; set; }

        /// <summary>
        /// ProfitRate is non-nullable here, like on the load-side row.
        /// </summary>
        public decimal ProfitRate { get; set; }

        public DateTime? LastEstimateTime { get; set; }

        public int RelativeProductRowID { get; set; }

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

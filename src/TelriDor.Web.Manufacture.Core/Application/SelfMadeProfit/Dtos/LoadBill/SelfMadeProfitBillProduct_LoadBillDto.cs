/*
 * Holds one product row of a loaded bill; the index DTO collects these rows in its Products list.
 * Money appears in several parallel variants (plain, M, N and NM prices; discount and tax prices;
 * and totals). Cost is split into material, procedure and fee parts, each nullable, next to an
 * overall CostPrice and CostTotal. The class stores these as given and performs no sums between
 * them. Several header-level fields, such as handler, department, customer and rate, are repeated
 * on each row.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeProfit.Dtos.LoadBill
{
    public class SelfMadeProfitBillProduct_LoadBillDto : BillBase_DetailsModel, IBillDetailsIDAgreeOn<int>
    {
        public int BillType { get; set; }

        public int SID { get; set; }

        /// <summary>
        /// The From* fields for the source bill are typed int, while ToBillNumberID and ToBillType
        /// further down are typed string. Code that compares the two sides must convert between the
        /// types.
        /// </summary>
        public int FromBillNumberID { get; set; }

        public int FromBillID { get; set; }

        public int FromBillType { get; set; }

        public int BomID { get; set; }

        public int BomType { get; set; }

        /// <summary>
        /// BomVersion, ProcedureFlowID and the From/To bill codes exist on this load-side row but
        /// not in SelfMadeProfitBillProduct_SaveDto.
        /// </summary>
        public String BomVersion { get; set; }

        public int ProcedureFlowID { get; set; }

        public String FromBillCode { get; set; }

        public String ToBillCode { get; set; }

        public String ToBillNumberID { get; set; }

        public String ToBillType { get; set; }

        public int PID { get; set; }

        public String UserCode { get; set; }

        public String FullName { get; set; }

        public int UID { get; set; }

        public int MUID { get; set; }

        /// <summary>
        /// The unit names and the float-unit fields appear only on the load side. The save DTO
        /// keeps just UID, MUID and MUnitRate.
        /// </summary>
        public String Unit { get; set; }

        public String MUnit { get; set; }

        public decimal MUnitRate { get; set; }

        public int FloatUID { get; set; }

        public decimal FloatUnitRate { get; set; }

        public String FloatUnit { get; set; }

        public decimal Qty { get; set; }

        public decimal MQty { get; set; }

        /// <summary>
        /// PlanQty is separate from Qty and MQty, and the save DTO has no PlanQty.
        /// </summary>
        public decimal PlanQty { get; set; }

        /// <summary>
        /// The three cost parts and the overall cost are all nullable, so any of them can be
        /// missing while the others are present.
        /// </summary>
        public decimal? MaterialCostPrice { get; set; }

        public decimal? MaterialCostTotal { get; set; }

        public decimal? ProcedureCostPrice { get; set; }

        public decimal? ProcedureCostTotal { get; set; }

        public decimal? FeeCostPrice { get; set; }

        public decimal? FeeCostTotal { get; set; }

        public decimal? CostPrice { get; set; }

        public decimal? CostTotal { get; set; }

        public decimal Price { get; set; }

        public decimal MPrice { get; set; }

        public decimal NPrice { get; set; }

        public decimal NMPrice { get; set; }

        public decimal Total { get; set; }

        public decimal NTotal { get; set; }

        public decimal Tax { get; set; }

        public decimal Discount { get; set; }

        /// <summary>
        /// HeadTax and HeadDiscount sit beside the row's own Tax and Discount and exist only on
        /// this load-side row.
        /// </summary>
        public decimal HeadTax { get; set; }

        public decimal HeadDiscount { get; set; }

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
        /// ProfitRate is non-nullable here but nullable on the index DTO, so a missing rate shows
        /// as 0 on the row.
        /// </summary>
        public decimal ProfitRate { get; set; }

        public DateTime? LastEstimateTime { get; set; }

        public int RelativeProductRowID { get; set; }

        /// <summary>
        /// These IDs, names and deletion flags repeat the header fields of the same name on
        /// SelfMadeProfitBillIndex_LoadBillDto, so each product row carries its own copy.
        /// </summary>
        public int KID { get; set; }

        public int CargoID { get; set; }

        public int DealBID { get; set; }

        public String DealBFullName { get; set; }

        public int BID { get; set; }

        public String BFullName { get; set; }

        public int EID { get; set; }

        public String EFullName { get; set; }
        public int DID { get; set; }

        public String DFullName { get; set; }
        public String KFullName { get; set; }

        public decimal Rate { get; set; }

        public int CID { get; set; }

        public int DDeleted { get; set; }

        public int EDeleted { get; set; }

        /// <summary>
        /// The source order's code (an order load's product rows carry it) and the row's remarks
        /// </summary>
        public String BillCode { get; set; }

        public string Remarks { get; set; }

    }
}

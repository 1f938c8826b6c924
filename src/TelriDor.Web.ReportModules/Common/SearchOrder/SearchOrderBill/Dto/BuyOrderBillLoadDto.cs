/*
 * Holds one purchase order line for loading. It extends BuyModules_DetailsBaseModel with bill
 * header, batch, pricing rule, business unit, staff, department, currency and source order fields.
 * It has only properties, so every value comes from whoever fills it.
 */
using System;
using TelriDor.Web.Models.Bill.BuyModules;

namespace TelriDor.Web.ReportModules.Common.SearchOrder.SearchOrderBill.Dto
{
    [Serializable]
    public class BuyOrderBillLoadDto : BuyModules_DetailsBaseModel
    {
        public int BillType { get; set; }
        
        public string billcode { get; set; }
        
        /// <summary>
        /// BillDate, ProduceDate and ValidDate are strings, so no date parsing or checking happens
        /// in this type.
        /// </summary>
        public string BillDate { get; set; }

        public decimal GoodsCostPrice { get; set; }

        public int GoodsCostOrder { get; set; }

        public string GoodsNumber { get; set; }

        public string ProduceDate { get; set; }

        public string ValidDate { get; set; }

        /// <summary>
        /// 规则ID
        /// </summary>
        public int PriceRuleID { get; set; }

        /// <summary>
        /// 规则明细ID
        /// </summary>
        public int PriceDetailID { get; set; }

        /// <summary>
        /// 价格方案标识
        /// </summary>
        public int PrePriceNum { get; set; }

        /// <summary>
        /// 往来单位
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        /// Name for the BID above; nothing here keeps the two in step.
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>
        /// 往来单位
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// Name for DealBID, held separately from BID and BFullName.
        /// </summary>
        public string DealBName { get; set; }
        
        /// <summary>
        /// 业务员
        /// </summary>
        public int EID { get; set; }

        public string EFullName { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        public int DID { get; set; }

        public string DFullName { get; set; }

        /// <summary>
        /// 往来单位简称
        /// </summary>
        public string fullname { get; set; }

        /// <summary>
        /// 币种ID
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// These three carry the number ID, type and ID of an order bill, separate from this DTO's
        /// own BillType and billcode.
        /// </summary>
        public int OrderBillNumberID { get; set; }
        public int OrderBillType { get; set; }
        public int OrderBillID { get; set; }
        /// <summary>
        /// Stored as a decimal like the price and rate fields; this type sets no value of its own.
        /// </summary>
        public decimal oldQty { get; set; }
    }
}

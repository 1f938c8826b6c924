/*
 * Carries a profit-evaluation page's settings and the sale lines it works on. ProfitEvalPageParam
 * holds the bill type, cost calculation method, edit and sale-bill switches, a customer id and a
 * list of SaleBillDetail rows.
 */
using TelriDor.Web.Core.Pages;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    [Serializable]
    public class ProfitEvalPageParam : PageBaseParams
    {
        /// <summary>
        /// 如果编辑费用是销售单需要，默认成本计算方式为1，
        /// </summary>
        public bool IsSaleBill { get; set; }
        /// <summary>
        /// 业务类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 成本计算方式
        /// </summary>
        public int CostType { get; set; }
        /// <summary>
        /// 是否编辑
        /// </summary>
        public bool IsEdit { get; set; }

        public int Cid { get; set; }

        /// <summary>
        /// Null until assigned; each entry is one line with its quantity, prices, cost, fee and
        /// profit values.
        /// </summary>
        public List<SaleBillDetail> saledetailList { get; set; }
    }

    /// <summary>
    /// One bill line. It has no base class, unlike BillInfoDetails, which derives from the page
    /// base.
    /// </summary>
    [Serializable]
    public class SaleBillDetail 
    {
        public int RowNum { get; set; }
        public int PID { get; set; }
        public int CostingMethod { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        /// <summary>
        /// Decimal and decimal name the same type, so the mixed spellings in this class change
        /// nothing; the nullable amounts read as null when unset.
        /// </summary>
        public Decimal? MQty { get; set; }
        public decimal? Tax { get; set; }
        public decimal? Discount { get; set; }
        public decimal? NDiscountTotal { get; set; }
        public decimal? NTaxTotal { get; set; }
        public decimal? NTotal { get; set; }
        public decimal? NTaxMoney { get; set; }
        public Decimal? NMPrice { get; set; }
        public Decimal? NMDiscountPrice { get; set; }
        public Decimal? NMTaxPrice { get; set; }
        public int? MUID { get; set; }
        public string MUnit { get; set; }
        /// <summary>
        /// Nullable like the amounts, so a missing rate is null rather than zero.
        /// </summary>
        public decimal? MUnitRate { get; set; }
        public decimal? GoodsCostPrice { get; set; }
        public decimal? NCostPrice { get; set; }
        public decimal? NCostTotal { get; set; }
        public decimal? NTotalFee { get; set; }
        public decimal? NProfitTotal { get; set; }
        public decimal? ProfitRate { get; set; }
        public int BomType { get; set; }
        public int KID { get; set; }
        public string Kfullname { get; set; }
        public string Kusercode { get; set; }
        /// <summary>
        /// 订单BillID
        /// </summary>
        public int? OrderBillID { get; set; }
    }
}

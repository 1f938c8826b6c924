/*
 * Describes one detail row of the Bill_AskPriceBill table for an ask-price bill. It holds product
 * and unit keys, nullable min/max bounds for quantities, totals, discount and tax amounts, prices,
 * and the OrderQty, ReachQty and BackQty counters. Unlike the invoice entities, it does not
 * implement IEntity. Its strings have no initializers, so unset text fields are null rather than
 * empty. Four members are marked IgnoreColumn and live only on the object.
 */
using TelriDor.Web.Models;
using System;
using JalviTec.ORM;
namespace TelriDor.Web.CoreModules.Core.Buy.AskPriceBill.Domain
{
    [TableMapper("Bill_AskPriceBill", "")]
    public class AskPriceBillDetailEntity
    {
        public int SID { get; set; }

        /// <summary>
        /// Not mapped; a row index kept only in memory.
        /// </summary>
        [IgnoreColumn]
        public int __RowIndex { get; set; }

        /// <summary>
        /// 计价方式
        /// </summary>
        [IgnoreColumn]
        public int CostingMethod { get; set; }

        /// <summary>
        /// 预留客户编码
        /// </summary>
        [IgnoreColumn]
        public string UserCode { get; set; }

        /// <summary>
        /// 预留客户名称
        /// </summary>
        [IgnoreColumn]
        public string FullName { get; set; }

        [ColumnMapper(IsIdentity = true)]
        public long ID { get; set; }

        public long BillNumberID { get; set; }

        /// <summary>
        /// Typed as the BillType enum, while FromBillType further down is a plain int.
        /// </summary>
        public BillType BillType { get; set; }

        public int ARType { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public int PID { get; set; }

        public int ItemID { get; set; }

        public int UID { get; set; }

        public int MUID { get; set; }

        public int PBUsercodeID { get; set; }

        /// <summary>
        /// The bound columns are nullable, so a missing bound stays null and is kept distinct from
        /// 0.
        /// </summary>
        public decimal? MaxQty { get; set; }

        public decimal? MinQty { get; set; }

        public decimal? MaxMQty { get; set; }

        public decimal? MinMQty { get; set; }

        public decimal? MaxFloatQty { get; set; }

        public decimal? MinFloatQty { get; set; }

        public decimal? Price { get; set; }

        public decimal? MPrice { get; set; }

        public decimal? NPrice { get; set; }

        public decimal? MaxTotal { get; set; }

        public decimal? MinTotal { get; set; }

        public decimal? NMaxTotal { get; set; }

        public decimal? NMinTotal { get; set; }

        public decimal? NMPrice { get; set; }

        /// <summary>
        /// Discount, the discount prices and the tax-price fields are non-nullable and start at 0,
        /// unlike the nullable bounds around them.
        /// </summary>
        public decimal Discount { get; set; }

        public decimal DiscountPrice { get; set; }

        public decimal NDiscountPrice { get; set; }

        public decimal MDiscountPrice { get; set; }

        public decimal? MaxDiscountTotal { get; set; }

        public decimal? MinDiscountTotal { get; set; }

        public decimal? NMaxDiscountTotal { get; set; }

        public decimal? NMinDiscountTotal { get; set; }

        public decimal NMDiscountPrice { get; set; }

        public decimal Tax { get; set; }

        public decimal TaxPrice { get; set; }

        public decimal MTaxPrice { get; set; }

        public decimal NTaxPrice { get; set; }

        public decimal? MinTaxTotal { get; set; }

        public decimal? MaxTaxTotal { get; set; }

        public decimal? NMaxTaxTotal { get; set; }

        public decimal? NMinTaxTotal { get; set; }

        public decimal? MinTaxMoney { get; set; }

        public decimal? MaxTaxMoney { get; set; }

        public decimal NMTaxPrice { get; set; }

        public decimal? NMaxTaxMoney { get; set; }

        public decimal? NMinTaxMoney { get; set; }

        /// <summary>
        /// MUnitRate goes with MUID, and FloatUnitRate goes with FloatUID. Each unit also has a
        /// text message column.
        /// </summary>
        public decimal MUnitRate { get; set; }

        public string MUnitMsg { get; set; }

        public int FloatUID { get; set; }

        public decimal FloatUnitRate { get; set; }

        public string FloatUnitMsg { get; set; }

        public string Remarks { get; set; }

        public string StopReason { get; set; }

        public string PriceSource { get; set; }

        /// <summary>
        /// The source link mixes widths: FromBillNumberID is long, while FromBillID and
        /// FromBillType are int.
        /// </summary>
        public long FromBillNumberID { get; set; }

        public int FromBillID { get; set; }

        public int FromBillType { get; set; }

        /// <summary>
        /// IsDone and IsStop are int columns, not bool.
        /// </summary>
        public int IsDone { get; set; }

        public int IsStop { get; set; }

        public int SplitId { get; set; }

        public int ShowOrder { get; set; }

        /// <summary>
        /// Each counter has a main and a Float form. All are non-nullable and start at 0.
        /// </summary>
        public decimal OrderQty { get; set; }

        public decimal OrderFloatQty { get; set; }

        public decimal ReachQty { get; set; }

        public decimal ReachFloatQty { get; set; }

        public decimal BackQty { get; set; }

        public decimal BackFloatQty { get; set; }

        /// <summary>
        /// 是否赠品
        /// </summary>
        public int IsGift { get; set; }
        /// <summary>
        /// 货号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 成本单价计算顺序
        /// </summary>
        public int GoodsCostOrder { get; set; }

    }

}

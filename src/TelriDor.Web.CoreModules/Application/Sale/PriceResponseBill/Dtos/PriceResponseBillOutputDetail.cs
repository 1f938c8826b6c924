/*
 * Describes one detail row of a price response bill as returned to the client. It extends
 * SaleModules_DetailsBaseDto with price-bound, source-bill, progress and fee fields. The
 * attributes request lower-case keys and declare a map whose source type is this same class. Every
 * nullable decimal Min/Max bound carries [SkipHandler], which sets these bounds apart from the
 * other amounts here.
 */
using System;
using TelriDor.Web.Models;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models.Bill.SaleModules;
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.CoreModules.Application.Sale.PriceResponseBill.Dtos
{
    /// <summary>
    ///接口返回单据明细对象
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    [CreateMapFrom(true, typeof(PriceResponseBillOutputDetail))]
    public class PriceResponseBillOutputDetail : SaleModules_DetailsBaseDto
    {
        public BillType BillType { get; set; }
        public string BillCode { get; set; }
        /// <summary>
        /// Nullable DateTime values, so a row may have no start or end date; the expense bill Dtos
        /// keep their dates as strings instead.
        /// </summary>
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public int ARType { get; set; }
        /// <summary>
        /// Each Max/Min pair below carries [SkipHandler], and the N-prefixed group repeats the same
        /// bounds with the same marking.
        /// </summary>
        [SkipHandler]
        public decimal? MaxQty { get; set; }
        [SkipHandler]
        public decimal? MinQty { get; set; }
        [SkipHandler]
        public decimal? MaxMQty { get; set; }
        [SkipHandler]
        public decimal? MinMQty { get; set; }
        [SkipHandler]
        public decimal? MaxFloatQty { get; set; }
        [SkipHandler]
        public decimal? MinFloatQty { get; set; }
        /// <summary>
        /// Not marked [SkipHandler], unlike the bounds on either side of it.
        /// </summary>
        public decimal? NDiscount { get; set; }
        [SkipHandler]
        public decimal? MaxTotal { get; set; }
        [SkipHandler]
        public decimal? MinTotal { get; set; }
        [SkipHandler]
        public decimal? MaxDiscountTotal { get; set; }
        [SkipHandler]
        public decimal? MinDiscountTotal { get; set; }
        [SkipHandler]
        public decimal? MaxTaxTotal { get; set; }
        [SkipHandler]
        public decimal? MinTaxTotal { get; set; }
        [SkipHandler]
        public decimal? MaxTaxMoney { get; set; }
        [SkipHandler]
        public decimal? MinTaxMoney { get; set; }
        [SkipHandler]
        public decimal? NMaxTotal { get; set; }
        [SkipHandler]
        public decimal? NMinTotal { get; set; }
        [SkipHandler]
        public decimal? NMaxDiscountTotal { get; set; }
        [SkipHandler]
        public decimal? NMinDiscountTotal { get; set; }
        [SkipHandler]
        public decimal? NMaxTaxTotal { get; set; }
        [SkipHandler]
        public decimal? NMinTaxTotal { get; set; }
        [SkipHandler]
        public decimal? NMaxTaxMoney { get; set; }
        [SkipHandler]
        public decimal? NMinTaxMoney { get; set; }
        public string StopReason { get; set; }
        /// <summary>
        /// Source-bill link; FromBillType is a plain int here, while BillType is the BillType enum.
        /// </summary>
        public long FromBillNumberID { get; set; }
        public int FromBillID { get; set; }
        public int FromBillType { get; set; }
        public int IsDone { get; set; }
        public int IsSaleBillRefer { get; set; }
        public int IsSaleOrderBillRefer { get; set; }
        /// <summary>
        /// Internal setter: only code in the same assembly can assign this value, while other
        /// callers can only read it.
        /// </summary>
        public decimal? VirtualstockQty { get; internal set; }
        public string MinCustomAssistantUnit { get; set; }
        public string MaxCustomAssistantUnit { get; set; }
        public int SplitId { get; set; }
        public int IsStop { get; set; }

        /// <summary>
        /// Non-nullable, so these stay 0 when never set.
        /// </summary>
        public decimal UnOrderQty { get; set; }
        public decimal UnReachQty { get; set; }
        public int IsGift { get; set; }

        public string GoodsNumber { get; set; }
        public int GoodsCostOrder { get; set; }

        /// <summary>
        /// Non-nullable fee amounts, unlike the nullable bounds above.
        /// </summary>
        public decimal TotalFee { get; set; }
        public decimal NTotalFee { get; set; }
    }
}

/*
 * Carries one detail row of an ask-price bill back to the client, adding to the base detail DTO
 * the bill's identity, validity dates, the source bill, stop and reference flags, and upper and
 * lower bounds for quantity, amount, discounted amount, tax-inclusive amount and tax. Quantity
 * bounds come in three forms (Qty, MQty and FloatQty), and each amount bound comes both plain and
 * with an N prefix, which the existing comments describe as calculated in the original currency.
 * Every bound property carries [SkipHandler]; NDiscount and the other plain fields do not. The
 * class is also declared as a mapping source of its own type.
 */
using Galbenia.Web.Ajax;
using Galbenia.AutoMappers;
using System;
using TelriDor.Web.Models.Bill.BuyModules;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Buy.AskPriceBill.Dtos
{
    /// <summary>
    /// 询价单明细输出实体
    /// </summary>
    [EntityClassAttribute(LowerCaseKey = true)]
    [CreateMapFrom(true, typeof(AskPriceBillOutputDetail))]
    public class AskPriceBillOutputDetail :BuyModules_DetailsBaseDto
    {
        /// <summary>
        /// Kept as a long, while FromBillID below is an int.
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// Typed as the BillType enum here, while FromBillType below is a plain int.
        /// </summary>
        public BillType BillType { get; set; }
        public string BillCode { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// On the input detail row, the detail validator treats the value 1 as the mode where
        /// quantity lower bounds and amount upper bounds are required.
        /// </summary>
        public int ARType { get; set; }

        /// <summary>
        /// These bound pairs are nullable, so a missing bound stays null rather than becoming 0.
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
        /// <summary>
        /// 金额上限.根据货币原币算的
        /// </summary>
        [SkipHandler]
        public decimal? NMaxTotal { get; set; }

        /// <summary>
        /// 金额下限,根据货币原币算的
        /// </summary>
        [SkipHandler]
        public decimal? NMinTotal { get; set; }

        /// <summary>
        /// 折后金额上限,根据货币原币算的
        /// </summary>
        [SkipHandler]
        public decimal? NMaxDiscountTotal { get; set; }

        /// <summary>
        /// 折后金额下限,根据货币原币算的
        /// </summary>
        [SkipHandler]
        public decimal? NMinDiscountTotal { get; set; }

        /// <summary>
        /// 含税金额上限,根据货币原币算的
        /// </summary>
        [SkipHandler]
        public decimal? NMaxTaxTotal { get; set; }

        /// <summary>
        /// 含税金额下限,根据货币原币算的
        /// </summary>
        [SkipHandler]
        public decimal? NMinTaxTotal { get; set; }

        /// <summary>
        /// 折后税额上限，根据货币原币算的
        /// </summary>
        [SkipHandler]
        public decimal? NMaxTaxMoney { get; set; }

        /// <summary>
        /// 折后税额下限，根据货币原币算的
        /// </summary>
        [SkipHandler]
        public decimal? NMinTaxMoney { get; set; }
        /// <summary>
        /// The source bill's type is held as an int rather than a BillType.
        /// </summary>
        public string StopReason { get; set; }
        public long FromBillNumberID { get; set; }
        public int FromBillID { get; set; }
        public int FromBillType { get; set; }
        public string FromBillCode { get; set; }
        /// <summary>
        /// These flags are ints rather than bools.
        /// </summary>
        public int IsDone { get; set; }
        public int IsBuyBillRefer { get; set; }
        public int IsBuyOrderBillRefer { get; set; }
        /// <summary>
        /// The setter is internal, so only code in this assembly can assign it; other callers can
        /// only read it.
        /// </summary>
        public decimal? VirtualstockQty { get; internal set; }
        /// <summary>
        /// Unit names for the lower and upper quantity bounds.
        /// </summary>
        public string MinCustomAssistantUnit { get; set; }
        public string MaxCustomAssistantUnit { get; set; }
        public int SplitId { get; set; }
        public int IsStop { get; set; }
        /// <summary>
        /// Unlike the bounds above, these quantities are non-nullable and default to 0.
        /// </summary>
        public decimal UnOrderQty { get; set; }
        public decimal UnReachQty { get; set; }
        public int IsGift { get; set; }
        public string GoodsNumber { get; set; }
        public int GoodsCostOrder { get; set; }
        public int PQType { get; set; }
        public decimal PQRatio { get; set; }
    }
}

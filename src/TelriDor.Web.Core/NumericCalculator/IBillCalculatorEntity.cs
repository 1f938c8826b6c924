/*
 * Defines the per-line data that every calculator operation reads and writes: quantities, totals,
 * tax money, twelve price fields, and unit and rate settings. Nearly all numbers are decimal?, so
 * an unset value stays distinct from zero, and each operation has to handle null.
 */
using TelriDor.Web.Models;

namespace TelriDor.Web.Core.NumericCalculator
{
    public interface IBillCalculatorEntity : IEntity
    {
        BillType BillType { get; set; }

        decimal? Qty { get; set; }

        /// <summary>
        /// Min and Max bounds exist for Qty, MQty and FloatQty, and for DiscountTotal, TaxTotal,
        /// Total, TaxMoney and their N forms; the price fields carry no bounds.
        /// </summary>
        decimal? MinQty { get; set; }

        decimal? MaxQty { get; set; }

        decimal? MQty { get; set; }

        decimal? MinMQty { get; set; }

        decimal? MaxMQty { get; set; }

        decimal? FloatQty { get; set; }

        decimal? MaxFloatQty { get; set; }

        decimal? MinFloatQty { get; set; }

        decimal? FloatUnitRate { get; set; }

        decimal? Tax { get; set; }

        decimal? Discount { get; set; }

        decimal? DiscountTotal { get; set; }

        decimal? MaxDiscountTotal { get; set; }
        decimal? MinDiscountTotal { get; set; }
        decimal? NDiscountTotal { get; set; }
        decimal? NMaxDiscountTotal { get; set; }
        decimal? NMinDiscountTotal { get; set; }

        decimal? TaxTotal { get; set; }

        decimal? MaxTaxTotal { get; set; }
        decimal? MinTaxTotal { get; set; }
        decimal? NTaxTotal { get; set; }
        decimal? NMaxTaxTotal { get; set; }
        decimal? NMinTaxTotal { get; set; }

        decimal? Total { get; set; }

        decimal? MaxTotal { get; set; }
        decimal? MinTotal { get; set; }
        decimal? NTotal { get; set; }
        decimal? NMaxTotal { get; set; }
        decimal? NMinTotal { get; set; }

        decimal? TaxMoney { get; set; }

        decimal? MaxTaxMoney { get; set; }
        decimal? MinTaxMoney { get; set; }
        decimal? NTaxMoney { get; set; }
        decimal? NMaxTaxMoney { get; set; }
        decimal? NMinTaxMoney { get; set; }

        /// <summary>
        /// Every price field has a same-named NumericState member, as do Qty, MQty and the six
        /// totals; FloatQty, Tax, Discount, TaxMoney and NTaxMoney have none.
        /// </summary>
        decimal? Price { get; set; }

        decimal? NPrice { get; set; }

        decimal? MPrice { get; set; }

        decimal? NMPrice { get; set; }

        decimal? DiscountPrice { get; set; }

        decimal? MDiscountPrice { get; set; }

        decimal? NDiscountPrice { get; set; }

        decimal? NMDiscountPrice { get; set; }

        decimal? TaxPrice { get; set; }

        decimal? MTaxPrice { get; set; }

        decimal? NTaxPrice { get; set; }

        decimal? NMTaxPrice { get; set; }

        decimal? OldNTaxMoney { get; set; }

        /// <summary>
        /// IsGift is a plain bool while IsPromoGift is decimal?, so a null IsPromoGift is a third
        /// state apart from zero.
        /// </summary>
        bool IsGift { get; set; }

        decimal? IsPromoGift { get; set; }

        int? PromotionType { get; set; }

        int? FloatUID { get; set; }

        int? MUID { get; set; }

        int? UID { get; set; }

        /// <summary>
        /// PriceStyle is a non-nullable int, so a fresh entry reads 0 rather than null, unlike Rate
        /// and MUnitRate.
        /// </summary>
        int PriceStyle { get; set; }
        decimal? Rate { get; set; }
        decimal? MUnitRate { get; set; }

    }
}

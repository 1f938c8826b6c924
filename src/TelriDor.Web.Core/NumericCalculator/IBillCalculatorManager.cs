/*
 * Defines the bill-line calculator: a NumericState property plus void operations on one
 * IBillCalculatorEntity. The XToY methods in the first region each recompute one entry field from
 * another. The turning-point handlers in the second region are named after the field a user
 * edited, so they can be built by chaining XToY calls. Results exist only in the entry and in
 * State, and State is held by the manager instance, not by the entry.
 */
using TelriDor.Common;
using TelriDor.Web.Models;

namespace TelriDor.Web.Core.NumericCalculator
{
    /// <summary>
    /// IAskResponseBillCalculatorManager repeats this member list without inheriting from it, so a
    /// member added or changed here is not reflected there.
    /// </summary>
    public interface IBillCalculatorManager
    {
        /// <summary>
        /// NumericState has no Flags attribute, so a combined value prints as a number: NMPrice |
        /// NPrice is 1 | 8 = 9, and ToString returns "9". Test single bits with &amp; or HasFlag,
        /// not with ==.
        /// </summary>
        NumericState State { get; set; }
        #region 四条算法线
        #region If you adjusted the MQty，The following situation
        /// <summary>
        /// Qty, MQty and FloatQty each have Min and Max bounds on the entry; only Qty and MQty have
        /// NumericState members.
        /// </summary>
        void QtyToMQty(IBillCalculatorEntity entry);

        void MQtyToQty(IBillCalculatorEntity entry);

        void TotalToMQty(IBillCalculatorEntity entry);

        void NTotalToQty(IBillCalculatorEntity entry);

        void TotalToQty(IBillCalculatorEntity entry);

        void NTotalToMQty(IBillCalculatorEntity entry);

        void NDiscountTotalToMQty(IBillCalculatorEntity entry);

        void DiscountTotalToMQty(IBillCalculatorEntity entry);

        void NTaxTotalToMQty(IBillCalculatorEntity entry);

        /// <summary>
        /// Among these conversions FloatQty is linked only to Qty; no XToY method joins it to MQty
        /// or to a total.
        /// </summary>
        void FloatQtyToQty(IBillCalculatorEntity entry);

        void QtyToFloatQty(IBillCalculatorEntity entry);
        #endregion

        #region If you adjusted the NPrice，The following situation
        /// <summary>
        /// This region also holds the total and tax-money conversions up to NTaxTotalToTaxTotal.
        /// From NTotal the contract reaches NPrice, NMPrice, Price and MPrice in one step each.
        /// </summary>
        void NTotalToNPrice(IBillCalculatorEntity entry);

        void NDiscountTotalToNTotal(IBillCalculatorEntity entry);

        void NTotalToNMPrice(IBillCalculatorEntity entry);

        void NTotalToPrice(IBillCalculatorEntity entry);

        void NTotalToMPrice(IBillCalculatorEntity entry);

        /// <summary>
        /// The four base prices form a ring: NMPrice and NPrice, NPrice and Price, Price and
        /// MPrice, and MPrice and NMPrice are each linked both ways. Any one of them reaches the
        /// other three in at most two calls, e.g. NMPrice to Price through NMPriceToNPrice and then
        /// NPriceToPrice.
        /// </summary>
        void NMPriceToNPrice(IBillCalculatorEntity entry);

        void NPriceToNMPrice(IBillCalculatorEntity entry);

        void NMPriceToMPrice(IBillCalculatorEntity entry);

        void NPriceToPrice(IBillCalculatorEntity entry);

        void PriceToMPrice(IBillCalculatorEntity entry);

        void MPriceToPrice(IBillCalculatorEntity entry);

        void MPriceToNMPrice(IBillCalculatorEntity entry);

        void PriceToNPrice(IBillCalculatorEntity entry);

        /// <summary>
        /// Each discounted price maps back to its own base price line (NM, N, M, plain).
        /// TaxPriceToDiscountPrice is the tax-to-discount step for the plain line.
        /// </summary>
        void NMDiscountPriceToNMPrice(IBillCalculatorEntity entry);

        void NDiscountPriceToNPrice(IBillCalculatorEntity entry);

        void MDiscountPriceToMPrice(IBillCalculatorEntity entry);

        void DiscountPriceToPrice(IBillCalculatorEntity entry);

        void MDiscountPriceToDiscountPrice(IBillCalculatorEntity entry);

        void TaxPriceToDiscountPrice(IBillCalculatorEntity entry);

        void NDiscountTotalToNMDiscountPrice(IBillCalculatorEntity entry);

        void NDiscountTotalToNDiscountPrice(IBillCalculatorEntity entry);

        void NDiscountTotalToMDiscountPrice(IBillCalculatorEntity entry);

        void NDiscountTotalToDiscountPrice(IBillCalculatorEntity entry);

        void NMPriceToNMDiscountPrice(IBillCalculatorEntity entry);

        void NPriceToNDiscountPrice(IBillCalculatorEntity entry);

        /// <summary>
        /// Discount prices form the same two-way ring as the base prices: NMDiscountPrice,
        /// NDiscountPrice, DiscountPrice and MDiscountPrice, each joined to its two neighbours.
        /// </summary>
        void NMDiscountPriceToMDiscountPrice(IBillCalculatorEntity entry);

        void NDiscountPriceToDiscountPrice(IBillCalculatorEntity entry);

        void MPriceToMDiscountPrice(IBillCalculatorEntity entry);

        void PriceToDiscountPrice(IBillCalculatorEntity entry);

        void MDiscountPriceToNMDiscountPrice(IBillCalculatorEntity entry);

        void DiscountPriceToNDiscountPrice(IBillCalculatorEntity entry);

        void NMDiscountPriceToNDiscountPrice(IBillCalculatorEntity entry);

        void NDiscountPriceToNMDiscountPrice(IBillCalculatorEntity entry);

        void DiscountPriceToMDiscountPrice(IBillCalculatorEntity entry);

        /// <summary>
        /// Tax prices come from the discount prices of all four lines or from tax totals. They
        /// return to discount prices through NMTaxPriceToNMDiscountPrice, NTaxPriceToNDiscountPrice
        /// and TaxPriceToDiscountPrice.
        /// </summary>
        void NMTaxPriceToNMDiscountPrice(IBillCalculatorEntity entry);

        void NTaxPriceToNDiscountPrice(IBillCalculatorEntity entry);

        void NTaxTotalToNMTaxPrice(IBillCalculatorEntity entry);

        void NTaxTotalToNTaxPrice(IBillCalculatorEntity entry);

        void TaxTotalToMTaxPrice(IBillCalculatorEntity entry);

        void TaxTotalToTaxPrice(IBillCalculatorEntity entry);

        void NMDiscountPriceToNMTaxPrice(IBillCalculatorEntity entry);

        void NDiscountPriceToNTaxPrice(IBillCalculatorEntity entry);

        void NMTaxPriceToMTaxPrice(IBillCalculatorEntity entry);

        void NTaxPriceToTaxPrice(IBillCalculatorEntity entry);

        void MDiscountPriceToMTaxPrice(IBillCalculatorEntity entry);

        void DiscountPriceToTaxPrice(IBillCalculatorEntity entry);

        void MTaxPriceToNMTaxPrice(IBillCalculatorEntity entry);

        void TaxPriceToNTaxPrice(IBillCalculatorEntity entry);

        void NMTaxPriceToNTaxPrice(IBillCalculatorEntity entry);

        /// <summary>
        /// NTotal can be rebuilt from MQty, Qty, Total or NMPrice, and Total from MPrice, Price,
        /// NTotal or DiscountTotal.
        /// </summary>
        void MQtyToNTotal(IBillCalculatorEntity entry);

        void QtyToNTotal(IBillCalculatorEntity entry);

        void TotalToNTotal(IBillCalculatorEntity entry);

        void NMpriceToNTotal(IBillCalculatorEntity entry);

        void MPriceToTotal(IBillCalculatorEntity entry);

        void PriceToTotal(IBillCalculatorEntity entry);

        void NTotalToTotal(IBillCalculatorEntity entry);

        void DiscountTotalToTotal(IBillCalculatorEntity entry);

        /// <summary>
        /// NDiscountTotal can come from NTotal, DiscountTotal, NMDiscountPrice, NPrice or
        /// NTaxTotal; DiscountTotal comes from Total, NDiscountTotal or DiscountPrice.
        /// </summary>
        void NTotalToNDiscountTotal(IBillCalculatorEntity entry);

        void DiscountTotalToNDiscountTotal(IBillCalculatorEntity entry);

        void NMDiscountPriceToNDiscountTotal(IBillCalculatorEntity entry);

        void NPriceToNDiscountTotal(IBillCalculatorEntity entry);

        void NTaxTotalToNDiscountTotal(IBillCalculatorEntity entry);

        void TotalToDiscountTotal(IBillCalculatorEntity entry);

        void NDiscountTotalToDiscountTotal(IBillCalculatorEntity entry);

        void DiscountPriceToDiscountTotal(IBillCalculatorEntity entry);

        void NTaxMoney(IBillCalculatorEntity entry);

        void TaxMoney(IBillCalculatorEntity entry);

        void NTaxMoneyToTaxMoney(IBillCalculatorEntity entry);

        /// <summary>
        /// NTaxTotal comes from NDiscountTotal, MQty or TaxTotal, and TaxTotal from DiscountTotal
        /// or NTaxTotal.
        /// </summary>
        void NDiscountTotalToNTaxTotal(IBillCalculatorEntity entry);

        void MQtyToNTaxTotal(IBillCalculatorEntity entry);

        void TaxTotalToNTaxTotal(IBillCalculatorEntity entry);

        void DiscountTotalToTaxTotal(IBillCalculatorEntity entry);

        void NTaxTotalToTaxTotal(IBillCalculatorEntity entry);

        #endregion

        /// <summary>
        /// Initialize billentry
        /// </summary>
        /// <param name="entry">bill entry</param>
        void InitializeEntry(IBillCalculatorEntity entry);
        #endregion

        #region Turning point method
        /// <summary>
        /// If you adjusted the MQty
        /// </summary>
        /// <param name="entry">bill entry</param>
        void MQtyChange(IBillCalculatorEntity entry);

        /// <summary>
        /// Many edited fields have both a plain handler and an All-prefixed one, e.g. QtyChange and
        /// AllqtyChange. Both share one signature, so the contract leaves the choice to the caller.
        /// </summary>
        void AllqtyChange(IBillCalculatorEntity entry);

        void QtyChange(IBillCalculatorEntity entry);

        /// <summary>
        /// FloatQty（Float amount）
        /// </summary>
        /// <param name="entry">bill entry</param>
        void FloatQtyChange(IBillCalculatorEntity entry);

        /// <summary>
        /// FloatUnitRate (Float unit rate)
        /// </summary>
        /// <param name="entry">bill entry</param>
        void FloatUnitRateChange(IBillCalculatorEntity entry);

        /// <summary>
        /// NMPrice（Net auxiliary unit price）
        /// </summary>
        /// <param name="entry">bill entry</param>
        void NMPriceChange(IBillCalculatorEntity entry);

        /// <summary>
        /// Discount rate had changed
        /// </summary>
        /// <param name="entry">bill entry</param>
        void CalculateAllDiscountPrice(IBillCalculatorEntity entry);

        /// <summary>
        /// Tax rate had changed
        /// </summary>
        /// <param name="entry">bill entry</param>
        void CalculateAllTaxPrice(IBillCalculatorEntity entry);

        void AllTotalToPriceToTest(IBillCalculatorEntity entry);

        void AllTotalToPrice(IBillCalculatorEntity entry);

        void AllNMPriceChange(IBillCalculatorEntity entry);

        void MPriceChange(IBillCalculatorEntity entry);

        void AllMPriceChange(IBillCalculatorEntity entry);

        void PriceChange(IBillCalculatorEntity entry);

        void AllPriceChange(IBillCalculatorEntity entry);

        void NMDiscountPriceChange(IBillCalculatorEntity entry);

        void AllNMDiscontPriceChange(IBillCalculatorEntity entry);

        void NDiscountPriceChange(IBillCalculatorEntity entry);

        void AllNDiscontPriceChange(IBillCalculatorEntity entry);

        void DiscountPriceChange(IBillCalculatorEntity entry);

        void AllDiscountPriceChange(IBillCalculatorEntity entry);

        void NMTaxPriceChange(IBillCalculatorEntity entry);

        void AllNMTaxPriceChange(IBillCalculatorEntity entry);

        void TaxPriceChange(IBillCalculatorEntity entry);

        void NTotalChange(IBillCalculatorEntity entry);

        void AllNTotalChange(IBillCalculatorEntity entry);

        void TotalChange(IBillCalculatorEntity entry);

        void DiscountTotalChange(IBillCalculatorEntity entry);

        void AllDiscountTotalChange(IBillCalculatorEntity entry);

        void NDiscountTotalChange(IBillCalculatorEntity entry);

        void AllNDiscountTotalChange(IBillCalculatorEntity entry);

        void NTaxTotalChange(IBillCalculatorEntity entry);

        void AllNTaxTotalChange(IBillCalculatorEntity entry);

        void TaxTotalChange(IBillCalculatorEntity entry);

        /// <summary>
        /// The Discount and Tax rates have no NumericState member, so handling them can mark in
        /// State only the prices and totals they lead to, never the rate itself.
        /// </summary>
        void DiscountChange(IBillCalculatorEntity entry);

        void TaxChange(IBillCalculatorEntity entry);

        void NTaxMoneyChange(IBillCalculatorEntity entry);

        void AllNTaxMoneyChange(IBillCalculatorEntity entry);

        void CurrencyChange(IBillCalculatorEntity entry);

        void NPriceChange(IBillCalculatorEntity entry);

        void AllNPriceChange(IBillCalculatorEntity entry);
        #endregion

        void SetAssistantUnit(IBillCalculatorEntity entry);

        /// <summary>
        /// The Clear and Format groups sit outside both regions and are split by field family:
        /// price, total and quantity, with Format also covering discount.
        /// </summary>
        void ClearPrice(IBillCalculatorEntity entry);

        void ClearTotal(IBillCalculatorEntity entry);

        void ClearQty(IBillCalculatorEntity entry);

        void FormatPrice(IBillCalculatorEntity entry);

        void FormatTotal(IBillCalculatorEntity entry);

        void FormatQty(IBillCalculatorEntity entry);

        void FormatDiscount(IBillCalculatorEntity entry);

    }
}

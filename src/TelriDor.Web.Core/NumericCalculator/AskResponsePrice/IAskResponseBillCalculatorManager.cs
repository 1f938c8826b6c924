/*
 * Declares a bill-line calculator contract. It has one NumericState property and a long run of
 * void operations, each taking a single IBillCalculatorEntity. Nothing is returned, so an
 * operation's only visible effect is what it writes into the entry's nullable decimal fields or
 * into State. The member names and signatures match IBillCalculatorManager one for one, but the
 * two interfaces are unrelated types, so a class must implement both to be passed as either. The
 * contract fixes no call order; callers choose which conversions to chain.
 */
using TelriDor.Common;
using TelriDor.Web.Models;

namespace TelriDor.Web.Core.NumericCalculator.AskResponsePrice
{
    /// <summary>
    /// The namespace nests under TelriDor.Web.Core.NumericCalculator, so NumericState and
    /// IBillCalculatorEntity resolve here without a using; moving this interface to an unrelated
    /// namespace means adding that using.
    /// </summary>
    public interface IAskResponseBillCalculatorManager
    {
         /// <summary>
         /// State belongs to the manager instance, not to an entry, so entries processed in turn by
         /// one instance read and overwrite the same value. NumericState members are distinct
         /// powers of two and can be combined, e.g. NDiscountPrice | Total = 16 | 32768 = 32784.
         /// </summary>
         NumericState State { get; set; }

 
          /// <summary>
          /// Quantity conversions run from here through QtyToFloatQty. QtyToMQty and MQtyToQty work
          /// between the same two fields in opposite directions, as do QtyToFloatQty and
          /// FloatQtyToQty. The caller therefore picks the direction from the field that was
          /// edited; running both in one pass lets the second overwrite the field the first one
          /// read.
          /// </summary>
          void QtyToMQty(IBillCalculatorEntity entry);

          void MQtyToQty(IBillCalculatorEntity entry);

          /// <summary>
          /// Quantities are also derived from Total, NTotal, NDiscountTotal, DiscountTotal and
          /// NTaxTotal. Each source is decimal?, so an implementation has to settle what to write
          /// when that total is null or zero.
          /// </summary>
          void TotalToMQty(IBillCalculatorEntity entry);

          void NTotalToQty(IBillCalculatorEntity entry);

          void TotalToQty(IBillCalculatorEntity entry);

          void NTotalToMQty(IBillCalculatorEntity entry);

          void NDiscountTotalToMQty(IBillCalculatorEntity entry);

          void DiscountTotalToMQty(IBillCalculatorEntity entry);

          void NTaxTotalToMQty(IBillCalculatorEntity entry);

          void FloatQtyToQty(IBillCalculatorEntity entry);

          void QtyToFloatQty(IBillCalculatorEntity entry);

          /// <summary>
          /// Price conversions start here and run to NMTaxPriceToNTaxPrice, linking the entry's
          /// twelve price fields: NMPrice, NPrice, MPrice, Price and their Discount and Tax forms.
          /// Many links exist in both directions, so one edited price can be spread to the rest by
          /// chaining calls.
          /// </summary>
          void NTotalToNPrice(IBillCalculatorEntity entry);

          /// <summary>
          /// Writes a total rather than a price, although it sits in the price run;
          /// NTotalToNDiscountTotal further down goes the opposite way.
          /// </summary>
          void NDiscountTotalToNTotal(IBillCalculatorEntity entry);

          void NTotalToNMPrice(IBillCalculatorEntity entry);

          void NTotalToPrice(IBillCalculatorEntity entry);

          void NTotalToMPrice(IBillCalculatorEntity entry);

          void NMPriceToNPrice(IBillCalculatorEntity entry);

          void NPriceToNMPrice(IBillCalculatorEntity entry);

          void NMPriceToMPrice(IBillCalculatorEntity entry);

          void NPriceToPrice(IBillCalculatorEntity entry);

          void PriceToMPrice(IBillCalculatorEntity entry);

          void MPriceToPrice(IBillCalculatorEntity entry);

          void MPriceToNMPrice(IBillCalculatorEntity entry);

          void PriceToNPrice(IBillCalculatorEntity entry);

          /// <summary>
          /// Discounted prices are turned back into base prices here, one per line (NM, N, M and
          /// plain); NMPriceToNMDiscountPrice and its neighbours below do the reverse.
          /// </summary>
          void NMDiscountPriceToNMPrice(IBillCalculatorEntity entry);

          void NDiscountPriceToNPrice(IBillCalculatorEntity entry);

          void MDiscountPriceToMPrice(IBillCalculatorEntity entry);

          void DiscountPriceToPrice(IBillCalculatorEntity entry);

          void MDiscountPriceToDiscountPrice(IBillCalculatorEntity entry);

          void TaxPriceToDiscountPrice(IBillCalculatorEntity entry);

          /// <summary>
          /// Four conversions take NDiscountTotal to the discount price of each line, so all four
          /// discount prices can be refreshed from the same total.
          /// </summary>
          void NDiscountTotalToNMDiscountPrice(IBillCalculatorEntity entry);

          void NDiscountTotalToNDiscountPrice(IBillCalculatorEntity entry);

          void NDiscountTotalToMDiscountPrice(IBillCalculatorEntity entry);

          void NDiscountTotalToDiscountPrice(IBillCalculatorEntity entry);

          void NMPriceToNMDiscountPrice(IBillCalculatorEntity entry);

          void NPriceToNDiscountPrice(IBillCalculatorEntity entry);

          void NMDiscountPriceToMDiscountPrice(IBillCalculatorEntity entry);

          void NDiscountPriceToDiscountPrice(IBillCalculatorEntity entry);

          void MPriceToMDiscountPrice(IBillCalculatorEntity entry);

          void PriceToDiscountPrice(IBillCalculatorEntity entry);
 
          void MDiscountPriceToNMDiscountPrice(IBillCalculatorEntity entry);

          void DiscountPriceToNDiscountPrice(IBillCalculatorEntity entry);

          void NMDiscountPriceToNDiscountPrice(IBillCalculatorEntity entry);

          void NDiscountPriceToNMDiscountPrice(IBillCalculatorEntity entry);

          void DiscountPriceToMDiscountPrice(IBillCalculatorEntity entry);

          void NMTaxPriceToNMDiscountPrice(IBillCalculatorEntity entry);

          void NTaxPriceToNDiscountPrice(IBillCalculatorEntity entry);

          /// <summary>
          /// Tax prices are reached from tax totals: the NM and N forms from NTaxTotal, the M and
          /// plain forms from TaxTotal.
          /// </summary>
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
          /// Total conversions start here. NTotal, Total, NDiscountTotal, DiscountTotal, NTaxTotal
          /// and TaxTotal are fed from quantities, prices or other totals, so a total can be
          /// rebuilt from whichever of those was edited.
          /// </summary>
          void MQtyToNTotal(IBillCalculatorEntity entry);

          void QtyToNTotal(IBillCalculatorEntity entry);

          void TotalToNTotal(IBillCalculatorEntity entry);

          void NMpriceToNTotal(IBillCalculatorEntity entry);

          void MPriceToTotal(IBillCalculatorEntity entry);

          void PriceToTotal(IBillCalculatorEntity entry);

          void NTotalToTotal(IBillCalculatorEntity entry);

          void DiscountTotalToTotal(IBillCalculatorEntity entry);

          void NTotalToNDiscountTotal(IBillCalculatorEntity entry);

          void DiscountTotalToNDiscountTotal(IBillCalculatorEntity entry);

          void NMDiscountPriceToNDiscountTotal(IBillCalculatorEntity entry);

          void NPriceToNDiscountTotal(IBillCalculatorEntity entry);

          void NTaxTotalToNDiscountTotal(IBillCalculatorEntity entry);

          void TotalToDiscountTotal(IBillCalculatorEntity entry);

          void NDiscountTotalToDiscountTotal(IBillCalculatorEntity entry);

          void DiscountPriceToDiscountTotal(IBillCalculatorEntity entry);

          /// <summary>
          /// NTaxMoney and TaxMoney are named after a target only, and their fields have no
          /// NumericState member, so State cannot name them as a result.
          /// </summary>
          void NTaxMoney(IBillCalculatorEntity entry);

          void TaxMoney(IBillCalculatorEntity entry);

          void NTaxMoneyToTaxMoney(IBillCalculatorEntity entry);

          void NDiscountTotalToNTaxTotal(IBillCalculatorEntity entry);

          void MQtyToNTaxTotal(IBillCalculatorEntity entry);

          void TaxTotalToNTaxTotal(IBillCalculatorEntity entry);

          void DiscountTotalToTaxTotal(IBillCalculatorEntity entry);

          void NTaxTotalToTaxTotal(IBillCalculatorEntity entry);

        /// <summary>
        /// Initialize billentry
        /// </summary>
        /// <param name="entry">bill entry</param>
         void InitializeEntry(IBillCalculatorEntity entry);

        /// <summary>
         /// If you adjusted the MQty
        /// </summary>
        /// <param name="entry">bill entry</param>
         void MQtyChange(IBillCalculatorEntity entry);

         /// <summary>
         /// Change handlers follow, named after the field that was edited. Many are paired with an
         /// All-prefixed twin of the same signature, and the contract alone does not decide which
         /// one of a pair a caller uses.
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
         /// Discount and Tax are rate fields. Like FloatUnitRate they have no NumericState member,
         /// and CalculateAllDiscountPrice and CalculateAllTaxPrice above are the documented
         /// recalculation points for rate changes.
         /// </summary>
         void DiscountChange(IBillCalculatorEntity entry);

         void TaxChange(IBillCalculatorEntity entry);

         void NTaxMoneyChange(IBillCalculatorEntity entry);

         void AllNTaxMoneyChange(IBillCalculatorEntity entry);

         void CurrencyChange(IBillCalculatorEntity entry);

         void NPriceChange(IBillCalculatorEntity entry);

        void AllNPriceChange(IBillCalculatorEntity entry);

        void SetAssistantUnit(IBillCalculatorEntity entry);

        /// <summary>
        /// Clear and Format methods are grouped by field family: price, total and quantity, with
        /// Format also covering discount.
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

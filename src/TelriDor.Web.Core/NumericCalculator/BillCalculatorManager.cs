/*
 * Keeps the quantities, prices, totals and tax amounts of one bill line consistent after one value
 * is edited. The public *Change methods are the entry points for an edited value. Most of them
 * call InitializeEntry to fill defaults, then clear prices and totals when the edited value is
 * null, and otherwise run an All* routine. That routine derives totals from quantity, discount and
 * tax, then derives prices back from totals through AllTotalToPrice. Fields prefixed N are
 * converted from their unprefixed counterparts through getOriginalMoney and back through
 * getStandardMoney, and fields with M relate to the others through MUnitRate. The State flag set
 * records which prices are already fixed in the current call, so later steps skip them or copy
 * them when a rate, the discount or the tax makes two fields equal.
 */
using Galbenia.Dependency;
using TelriDor.Web.Models.Currency;

namespace TelriDor.Web.Core.NumericCalculator {
    public partial class BillCalculatorManager : IBillCalculatorManager, ITransientDependency {

        /// <summary>
        /// Supplies Rounding, the Currency with its Rate and BasisType, the default Discount and
        /// Tax, and the buy and sale calculation rules. AllqtyChange and AllTotalToPrice read those
        /// rules to choose which value stays fixed.
        /// </summary>
        protected readonly IBillCalculatorConfig config;

        /// <summary>
        /// 状态。通常有哪些字段变更，就要改变是对应的状态。否则会导致运算异常。
        /// </summary>
        public NumericState State { get; set; }

        /// <summary>
        /// Takes the configuration that every conversion step reads. State is not set here; the
        /// change methods assign it.
        /// </summary>
        public BillCalculatorManager(IBillCalculatorConfig config) {
            this.config = config;
        }

        /// <summary>
        /// Spreads a new standard DiscountPrice. With a quantity it builds the totals first and
        /// then the prices from them; without one it only converts between prices. State starts as
        /// DiscountPrice, so AllTotalToPrice leaves the edited value alone.
        /// </summary>
        public void AllDiscountPriceChange(IBillCalculatorEntity entry) {
            State = NumericState.DiscountPrice;

            // DiscountTotal is DiscountPrice times Qty, e.g. 8 × 10 = 80. The tax-inclusive total
            // follows from it before Discount is touched, because that total depends only on Tax.
            if (entry.Qty != null) {
                DiscountPriceToDiscountTotal(entry);
                DiscountTotalToTaxTotal(entry);

                // With an existing Total, the edit changes the discount: Discount = DiscountTotal
                // / Total, e.g. 80 / 100 = 0.8. The four undiscounted price bits are then set, so
                // AllTotalToPrice keeps Price, NPrice, MPrice and NMPrice as they were.
                if (entry.Total != null) {
                    entry.Discount = entry.DiscountTotal / entry.Total;
                    if (config.Rounding == false)
                        entry.Discount = entry.Discount.ToDiscount();
                    State |= NumericState.NMPrice;
                    State |= NumericState.MPrice;
                    State |= NumericState.NPrice;
                    State |= NumericState.Price;
                }
                else {
                    // Without a Total the discount is held and the undiscounted amount is derived
                    // from it: Total = DiscountTotal / Discount, e.g. 80 / 0.8 = 100.
                    DiscountTotalToTotal(entry);
                    TotalToNTotal(entry);
                }

                // The original-currency totals and both tax amounts are refreshed only after
                // DiscountTotal and TaxTotal hold their final values.
                DiscountTotalToNDiscountTotal(entry);
                TaxTotalToNTaxTotal(entry);
                TaxMoney(entry);
                NTaxMoney(entry);
            }

            // DiscountTotal is non-null here when a quantity was present or when it was already on
            // the entry. In both cases prices are rebuilt from totals, and the method returns
            // before the Format calls at the end.
            if (entry.DiscountTotal != null) {
                // A missing quantity is recovered as DiscountTotal / MDiscountPrice, and Qty and
                // FloatQty then follow from MQty. A null or zero MDiscountPrice leaves MQty
                // unchanged.
                if (entry.Qty == null) {
                    DiscountTotalToMQty(entry);
                    MQtyToQty(entry);
                    QtyToFloatQty(entry);
                }

                AllTotalToPrice(entry);

                return;
            }

            // Price-only path: when a Price is present, the edit changes the discount, e.g. 8 / 10
            // = 0.8.
            if (entry.Price != null) {
                entry.Discount = entry.DiscountPrice / entry.Price;
                if (config.Rounding == false)
                    entry.Discount = entry.Discount.ToDiscount();
            }
            else {
                // Without a Price, the undiscounted prices are rebuilt from the N and NM discount
                // prices through Discount. These calls read NMDiscountPrice and NDiscountPrice
                // before the calls below recompute them from DiscountPrice.
                NMDiscountPriceToNMPrice(entry);
                NDiscountPriceToNPrice(entry);
                NMPriceToMPrice(entry);
                NPriceToPrice(entry);
            }

            // DiscountPriceToMDiscountPrice reads DiscountPrice and MUnitRate.
            DiscountPriceToMDiscountPrice(entry);
            DiscountPriceToNDiscountPrice(entry);
            // MDiscountPrice, set just above, feeds both the NM discount price and the M tax
            // price, so these calls have to stay after it.
            MDiscountPriceToNMDiscountPrice(entry);
            MDiscountPriceToMTaxPrice(entry);
            // Tax prices come last because they multiply the discount prices by 1 + Tax / 100,
            // e.g. 8 × 1.13 = 9.04.
            DiscountPriceToTaxPrice(entry);
            MTaxPriceToNMTaxPrice(entry);
            TaxPriceToNTaxPrice(entry);

            // When Rounding is on, the To* conversions run once here over every field. When it is
            // off, each step has already applied its own conversion.
            if (config.Rounding) {
                FormatPrice(entry);
                FormatTotal(entry);
                FormatQty(entry);
                FormatDiscount(entry);
            }
        }

        /// <summary>
        /// Spreads a new standard DiscountTotal. The work is done in original currency:
        /// NDiscountTotal is set first, and the other totals and the discount follow from it.
        /// </summary>
        public void AllDiscountTotalChange(IBillCalculatorEntity entry) {
            State = NumericState.None;
            DiscountTotalToNDiscountTotal(entry);

            // If NTotal exists, the discount is recomputed, e.g. 80 / 100 = 0.8. Otherwise NTotal
            // = NDiscountTotal / Discount, and Total is converted from that.
            if (entry.NTotal != null) {
                entry.Discount = entry.NDiscountTotal / entry.NTotal;
                if (config.Rounding == false)
                    entry.Discount = entry.Discount.ToDiscount();
            }
            else {
                NDiscountTotalToNTotal(entry);
                NTotalToTotal(entry);
            }

            NDiscountTotalToNTaxTotal(entry);
            NTaxTotalToTaxTotal(entry);
            NTaxMoney(entry);
            TaxMoney(entry);

            // State is None, so with a quantity AllTotalToPrice recomputes every price from the
            // totals.
            if (entry.MQty != null) {
                AllTotalToPrice(entry);
            }
            else if (entry.NMDiscountPrice != null) {
                NTotalToMQty(entry);
                MQtyToQty(entry);
                QtyToFloatQty(entry);
            }

            if (config.Rounding) {
                FormatPrice(entry);
                FormatTotal(entry);
                FormatQty(entry);
                FormatDiscount(entry);
            }
        }

        /// <summary>
        /// Spreads a new price per M unit. With MQty the total is MPrice × MQty, e.g. 24 × 5 = 120,
        /// and the other totals follow. State starts as MPrice, so AllTotalToPrice keeps the edited
        /// value.
        /// </summary>
        public void AllMPriceChange(IBillCalculatorEntity entry) {
            State = NumericState.MPrice;
            if (entry.MQty != null) {
                MPriceToTotal(entry);
                // The discount is applied to the standard total, then tax to the discounted total,
                // and only after that is anything converted to original currency.
                TotalToDiscountTotal(entry);
                DiscountTotalToTaxTotal(entry);
                TotalToNTotal(entry);
                DiscountTotalToNDiscountTotal(entry);
                TaxTotalToNTaxTotal(entry);
                NTaxMoney(entry);
                TaxMoney(entry);
            }

            // Total is non-null here when MQty was set above, and it may also be a value already
            // on the entry.
            if (entry.Total != null) {
                // A missing quantity is recovered as Total / MPrice, after which Qty = MQty ×
                // MUnitRate.
                if (entry.MQty == null) {
                    TotalToMQty(entry);
                    MQtyToQty(entry);
                    QtyToFloatQty(entry);
                }

                AllTotalToPrice(entry);
            }
            else {
                // Price-only path. Price = MPrice / MUnitRate, e.g. 24 / 12 = 2, has to run before
                // PriceToDiscountPrice, and each M value has to exist before its NM counterpart is
                // converted.
                MPriceToPrice(entry);
                MPriceToMDiscountPrice(entry);
                MDiscountPriceToMTaxPrice(entry);
                PriceToDiscountPrice(entry);
                DiscountPriceToTaxPrice(entry);
                PriceToNPrice(entry);
                MPriceToNMPrice(entry);
                DiscountPriceToNDiscountPrice(entry);
                MDiscountPriceToNMDiscountPrice(entry);
                MTaxPriceToNMTaxPrice(entry);
                TaxPriceToNTaxPrice(entry);
            }

            if(config.Rounding) {
                FormatPrice(entry);
                FormatTotal(entry);
                FormatQty(entry);
                FormatDiscount(entry);
            }
        }

        /// <summary>
        /// Spreads a new discount price in original currency. The structure follows
        /// AllDiscountPriceChange, but the totals are built in original currency first and
        /// converted to standard afterwards.
        /// </summary>
        public void AllNDiscontPriceChange(IBillCalculatorEntity entry) {
            State = NumericState.NDiscountPrice;

            // The gate checks MQty, but the total is built from Qty and NDiscountPrice.
            if (entry.MQty != null) {
                // NDiscountTotal = NDiscountPrice × Qty, e.g. 8 × 10 = 80. A null Qty makes the
                // result null even though MQty passed the test above.
                entry.NDiscountTotal = entry.NDiscountPrice * entry.Qty;
                if (config.Rounding == false)
                    entry.NDiscountTotal = entry.NDiscountTotal.ToTotal();
                NDiscountTotalToNTaxTotal(entry);

                // An existing NTotal makes the discount change, e.g. 80 / 100 = 0.8, and flags the
                // undiscounted prices so AllTotalToPrice keeps them. Without NTotal, it is derived
                // through Discount.
                if (entry.NTotal != null) {
                    entry.Discount = entry.NDiscountTotal / entry.NTotal;
                    if (config.Rounding == false)
                        entry.Discount = entry.Discount.ToDiscount();

                    State |= NumericState.NMPrice;
                    State |= NumericState.MPrice;
                    State |= NumericState.NPrice;
                    State |= NumericState.Price;
                }
                else {
                    NDiscountTotalToNTotal(entry);
                    NTotalToTotal(entry);
                }

                NDiscountTotalToDiscountTotal(entry);
                NTaxTotalToTaxTotal(entry);
                TaxMoney(entry);
                NTaxMoney(entry);
            }

            // A fresh or an existing NDiscountTotal leads to the totals-to-prices step and an
            // early return, which skips the Format calls below.
            if (entry.NDiscountTotal != null) {
                if (entry.MQty == null) {
                    // NTotalToMQty divides by NMPrice, so MQty is recovered only when that price
                    // is set and non-zero.
                    NTotalToMQty(entry);
                    MQtyToQty(entry);
                    QtyToFloatQty(entry);
                }

                AllTotalToPrice(entry);

                return;
            }

            // Price-only path: when NPrice is present the discount changes, e.g. 8 / 10 = 0.8.
            // Otherwise the undiscounted prices are rebuilt through Discount from the discount
            // prices as they currently stand.
            if (entry.NPrice != null) {
                entry.Discount = entry.NDiscountPrice / entry.NPrice;
                if (config.Rounding == false)
                    entry.Discount = entry.Discount.ToDiscount();
            }
            else {
                NMDiscountPriceToNMPrice(entry);
                NDiscountPriceToNPrice(entry);
                NMPriceToMPrice(entry);
                NPriceToPrice(entry);
            }

            // NMDiscountPrice = NDiscountPrice × MUnitRate comes first, because the M discount
            // price and the NM tax price are derived from it.
            NDiscountPriceToNMDiscountPrice(entry);
            NMDiscountPriceToMDiscountPrice(entry);
            NDiscountPriceToDiscountPrice(entry);
            NMDiscountPriceToNMTaxPrice(entry);
            NDiscountPriceToNTaxPrice(entry);
            // The standard tax prices are converted from the original-currency tax prices computed
            // just above.
            NMTaxPriceToMTaxPrice(entry);
            NTaxPriceToTaxPrice(entry);

            if (config.Rounding) {
                FormatPrice(entry);
                FormatTotal(entry);
                FormatQty(entry);
                FormatDiscount(entry);
            }
        }

        /// <summary>
        /// Spreads a new NDiscountTotal. Unlike AllDiscountTotalChange, the input is NDiscountTotal
        /// itself, and DiscountTotal is converted from it.
        /// </summary>
        public void AllNDiscountTotalChange(IBillCalculatorEntity entry) {
            State = NumericState.None;

            // An existing NTotal turns the edit into a new discount, e.g. 160 / 200 = 0.8.
            // Otherwise NTotal is rebuilt, e.g. 160 / 0.8 = 200.
            if (entry.NTotal != null) {
                entry.Discount = entry.NDiscountTotal / entry.NTotal;
                if (config.Rounding == false)
                    entry.Discount = entry.Discount.ToDiscount();
            }
            else {
                NDiscountTotalToNTotal(entry);
                NTotalToTotal(entry);
            }

            NDiscountTotalToNTaxTotal(entry);
            NDiscountTotalToDiscountTotal(entry);
            NTaxTotalToTaxTotal(entry);
            NTaxMoney(entry);
            TaxMoney(entry);

            // With MQty, all prices are rebuilt from totals, and since State is None none is kept.
            // Without MQty, NTotalToMQty needs NMPrice to be set and non-zero, although the test
            // here is on NMDiscountPrice.
            if (entry.MQty != null) {
                AllTotalToPrice(entry);
            }
            else if (entry.NMDiscountPrice != null) {
                NTotalToMQty(entry);
                MQtyToQty(entry);
                QtyToFloatQty(entry);
            }

            if (config.Rounding) {
                FormatPrice(entry);
                FormatTotal(entry);
                FormatQty(entry);
                FormatDiscount(entry);
            }
        }

        /// <summary>
        /// Spreads a new discount price per M unit in original currency. State starts as
        /// NMDiscountPrice, so the edited value survives AllTotalToPrice.
        /// </summary>
        public void AllNMDiscontPriceChange(IBillCalculatorEntity entry) {
            State = NumericState.NMDiscountPrice;
            // A Discount of zero or less forces the edited price to 0. A null Discount compares
            // false and leaves the price, though InitializeEntry normally fills Discount first.
            if (entry.Discount <= 0) {
                entry.NMDiscountPrice = 0;
            }

            // This condition holds exactly when MQty has a value, because a zero MQty is non-null
            // too.
            if (entry.MQty != null || entry.MQty == 0) {
                // Both totals come from MQty: NTotal = MQty × NMPrice and NDiscountTotal =
                // NMDiscountPrice × MQty, e.g. 4 × 50 = 200 and 4 × 40 = 160.
                MQtyToNTotal(entry);
                NMDiscountPriceToNDiscountTotal(entry);
                NTotalToTotal(entry);
                NDiscountTotalToNTaxTotal(entry);
                NDiscountTotalToDiscountTotal(entry);
                NTaxTotalToTaxTotal(entry);
                TaxMoney(entry);
                NTaxMoney(entry);

                // NTotal is non-null here when NMPrice was set, giving Discount = 160 / 200 = 0.8.
                // If NMPrice was null, NTotal is rebuilt through the current Discount instead. The
                // tax totals above do not depend on Discount, so computing them earlier does not
                // change them.
                if (entry.NTotal != null) {
                    entry.Discount = entry.NDiscountTotal / entry.NTotal;
                    if (config.Rounding == false)
                        entry.Discount = entry.Discount.ToDiscount();
                }
                else {
                    NDiscountTotalToNTotal(entry);
                    NTotalToTotal(entry);
                }
            }

            // Returns after rebuilding prices from totals, so the Format calls at the end are
            // skipped.
            if (entry.NDiscountTotal != null) {
                if (entry.MQty == null) {
                    NTotalToMQty(entry);
                    MQtyToQty(entry);
                    QtyToFloatQty(entry);
                }

                AllTotalToPrice(entry);

                return;
            }

            // Price-only path. NDiscountPrice = NMDiscountPrice / MUnitRate has to run before
            // NDiscountPriceToNPrice below reads it.
            NMDiscountPriceToNDiscountPrice(entry);
            NMDiscountPriceToMDiscountPrice(entry);
            NMDiscountPriceToNMTaxPrice(entry);

            // When NMPrice is present the discount changes, e.g. 40 / 50 = 0.8. Otherwise the
            // undiscounted prices are rebuilt from the discount prices through Discount.
            if (entry.NMPrice != null) {
                entry.Discount = entry.NMDiscountPrice / entry.NMPrice;
                if (config.Rounding == false)
                    entry.Discount = entry.Discount.ToDiscount();
            }
            else {
                NMDiscountPriceToNMPrice(entry);
                NDiscountPriceToNPrice(entry);
                NMPriceToMPrice(entry);
                NPriceToPrice(entry);
            }

            NDiscountPriceToDiscountPrice(entry);
            NDiscountPriceToNTaxPrice(entry);
            NMTaxPriceToMTaxPrice(entry);
            NTaxPriceToTaxPrice(entry);

            if (config.Rounding) {
                FormatPrice(entry);
                FormatTotal(entry);
                FormatQty(entry);
                FormatDiscount(entry);
            }
        }

        /// <summary>
        /// Spreads a new price per M unit in original currency. NTotal = MQty × NMPrice, then
        /// NDiscountTotal = NTotal × Discount, so the discount is held and the discounted amounts
        /// follow.
        /// </summary>
        public void AllNMPriceChange(IBillCalculatorEntity entry) {
            State = NumericState.NMPrice;
            if (entry.MQty != null) {
                MQtyToNTotal(entry);
                NTotalToNDiscountTotal(entry);
                NDiscountTotalToNTaxTotal(entry);
                NTotalToTotal(entry);
                NDiscountTotalToDiscountTotal(entry);
                NTaxTotalToTaxTotal(entry);
                NTaxMoney(entry);
                TaxMoney(entry);
            }

            // A non-zero NTotal lets the prices come from totals. A zero NTotal, for example with
            // MQty 0, or a null one falls back to converting prices directly from NMPrice.
            if (entry.NTotal != null) {
                if (entry.NTotal != 0) {
                    // A missing MQty is recovered as NDiscountTotal / NMDiscountPrice, using the
                    // discount price as it stands. A null or zero price leaves MQty unset.
                    if (entry.MQty == null) {
                        NDiscountTotalToMQty(entry);
                        MQtyToQty(entry);
                        QtyToFloatQty(entry);
                    }
                    // These two prices are computed before AllTotalToPrice. Once they have set
                    // their State bits, AllTotalToPrice does not repeat them.
                    NDiscountTotalToNMDiscountPrice(entry);
                    NTaxTotalToNMTaxPrice(entry);
                    AllTotalToPrice(entry);
                }
                else {
                    // Price-only chain. The order is N before standard, undiscounted before
                    // discounted, and discounted before tax-inclusive, matching the input each
                    // call reads.
                    NMPriceToNPrice(entry);
                    NMPriceToNMDiscountPrice(entry);
                    NPriceToNDiscountPrice(entry);
                    NMDiscountPriceToNMTaxPrice(entry);
                    NDiscountPriceToNTaxPrice(entry);
                    NMPriceToMPrice(entry);
                    NPriceToPrice(entry);
                    NMDiscountPriceToMDiscountPrice(entry);
                    NDiscountPriceToDiscountPrice(entry);
                    NMTaxPriceToMTaxPrice(entry);
                    NTaxPriceToTaxPrice(entry);
                }
            }
            else {
                // The same chain as the zero-total branch, used when no NTotal exists.
                NMPriceToNPrice(entry);
                NMPriceToNMDiscountPrice(entry);
                NPriceToNDiscountPrice(entry);
                NMDiscountPriceToNMTaxPrice(entry);
                NDiscountPriceToNTaxPrice(entry);
                NMPriceToMPrice(entry);
                NPriceToPrice(entry);
                NMDiscountPriceToMDiscountPrice(entry);
                NDiscountPriceToDiscountPrice(entry);
                NMTaxPriceToMTaxPrice(entry);
                NTaxPriceToTaxPrice(entry);
            }

            if (config.Rounding) {
                FormatPrice(entry);
                FormatTotal(entry);
                FormatQty(entry);
                FormatDiscount(entry);
            }
        }

        /// <summary>
        /// Spreads a new tax-inclusive price per M unit in original currency. The totals are worked
        /// backwards from the tax: first NTaxTotal, then NDiscountTotal, then NTotal.
        /// </summary>
        public void AllNMTaxPriceChange(IBillCalculatorEntity entry) {
            State = NumericState.NMTaxPrice;
            // A Discount of zero or less forces the edited tax price to 0.
            if (entry.Discount <= 0) {
                entry.NMTaxPrice = 0;
            }

            if (entry.MQty != null) {
                // For example, MQty 2 and NMTaxPrice 113 give NTaxTotal 226. With Tax 13,
                // NDiscountTotal = 226 / 1.13 = 200, and with Discount 0.8, NTotal = 250.
                MQtyToNTaxTotal(entry);
                NTaxTotalToNDiscountTotal(entry);
                NDiscountTotalToNTotal(entry);
                NTotalToTotal(entry);
                NDiscountTotalToDiscountTotal(entry);
                NTaxTotalToTaxTotal(entry);
                TaxMoney(entry);
                NTaxMoney(entry);
            }

            // Only a non-zero NTaxTotal takes the totals route and returns early, skipping the
            // Format calls. A null or zero NTaxTotal falls through to the price chain.
            if (entry.NTaxTotal != null) {
                if (entry.NTaxTotal != decimal.Zero) {
                    // A missing MQty is NTaxTotal / NMTaxPrice, e.g. 226 / 113 = 2.
                    if (entry.MQty == null) {
                        NTaxTotalToMQty(entry);
                        MQtyToQty(entry);
                        QtyToFloatQty(entry);
                    }
                    NDiscountTotalToNMDiscountPrice(entry);
                    NTotalToNMPrice(entry);
                    AllTotalToPrice(entry);
                    return;
                }
            }
            // Price chain from NMTaxPrice. The tax is stripped first, NMDiscountPrice = NMTaxPrice
            // / (1 + Tax / 100), e.g. 113 / 1.13 = 100; then the discount is undone and the
            // currencies are converted.
            NMTaxPriceToNTaxPrice(entry);
            NMTaxPriceToNMDiscountPrice(entry);
            NTaxPriceToNDiscountPrice(entry);
            NMDiscountPriceToNMPrice(entry);
            NDiscountPriceToNPrice(entry);
            NMPriceToMPrice(entry);
            NPriceToPrice(entry);
            NMDiscountPriceToMDiscountPrice(entry);
            NDiscountPriceToDiscountPrice(entry);
            NMTaxPriceToMTaxPrice(entry);
            NTaxPriceToTaxPrice(entry);

            if (config.Rounding) {
                FormatPrice(entry);
                FormatTotal(entry);
                FormatQty(entry);
                FormatDiscount(entry);
            }
        }

        /// <summary>
        /// Spreads a new unit price in original currency. Unlike the NM variants it works from Qty:
        /// NTotal = Qty × NPrice, e.g. 10 × 10 = 100.
        /// </summary>
        public void AllNPriceChange(IBillCalculatorEntity entry) {
            State = NumericState.NPrice;
            if (entry.Qty != null) {
                QtyToNTotal(entry);
                NTotalToNDiscountTotal(entry);
                NDiscountTotalToNTaxTotal(entry);
                NTotalToTotal(entry);
                NDiscountTotalToDiscountTotal(entry);
                NTaxTotalToTaxTotal(entry);
                NTaxMoney(entry);
                TaxMoney(entry);
            }

            // A missing Qty is NTotal / NPrice, and MQty and FloatQty follow from it. The method
            // then returns without reaching the Format calls.
            if (entry.NTotal != null) {
                if (entry.Qty == null) {
                    NTotalToQty(entry);
                    QtyToMQty(entry);
                    QtyToFloatQty(entry);
                }

                AllTotalToPrice(entry);
                return;
            }

            // Price chain: NMPrice = NPrice × MUnitRate comes first, then the discounted and tax
            // prices, then the standard-currency ones.
            NPriceToNMPrice(entry);
            NMPriceToNMDiscountPrice(entry);
            NPriceToNDiscountPrice(entry);
            NMDiscountPriceToNMTaxPrice(entry);
            NDiscountPriceToNTaxPrice(entry);
            NMPriceToMPrice(entry);
            NPriceToPrice(entry);
            NMDiscountPriceToMDiscountPrice(entry);
            NDiscountPriceToDiscountPrice(entry);
            NMTaxPriceToMTaxPrice(entry);
            NTaxPriceToTaxPrice(entry);

            if (config.Rounding) {
                FormatPrice(entry);
                FormatTotal(entry);
                FormatQty(entry);
                FormatDiscount(entry);
            }
        }

        /// <summary>
        /// Handles an edited tax amount in original currency by scaling the discounted total, which
        /// keeps the tax rate. For example, NDiscountTotal 200 with OldNTaxMoney 26 and a new
        /// NTaxMoney of 39 becomes 200 × 39 / 26 = 300, and at Tax 13 NTaxTotal becomes 300 × 1.13
        /// = 339.
        /// </summary>
        public void AllNTaxMoneyChange(IBillCalculatorEntity entry) {
            int taxMoneyNumber = 1;
            int percentThan = 100;
            State = NumericState.None;
            // A null NDiscountTotal is filled from NTotal × Discount. NTaxMoneyChange calls this
            // method only when NDiscountTotal is set, so this branch serves direct calls.
            if (entry.NDiscountTotal == null) {
                if (entry.NTotal != null) {
                    NTotalToNDiscountTotal(entry);
                    NDiscountTotalToDiscountTotal(entry);
                }
            }
            // There is no scaling when OldNTaxMoney is null, zero or negative; a comparison with
            // null evaluates to false.
            if (entry.OldNTaxMoney > 0) {
                entry.NDiscountTotal = entry.NDiscountTotal * entry.NTaxMoney / entry.OldNTaxMoney;
            }
            if (config.Rounding == false)
                entry.NDiscountTotal = entry.NDiscountTotal.ToTotal();
            // A zero MQty leaves the price as it was. A null MQty makes the result null under
            // decimal? arithmetic.
            if (entry.MQty != decimal.Zero)
                entry.NMDiscountPrice = entry.NDiscountTotal / entry.MQty;
            // The NMDiscountPrice bit is set even when a zero MQty left the price unchanged, so
            // AllTotalToPrice will not recompute that price.
            State |= NumericState.NMDiscountPrice;
            if (config.Rounding == false)
                entry.NMDiscountPrice = entry.NMDiscountPrice.ToPrice();
            // Discount follows the new discounted total, e.g. 300 / 375 = 0.8.
            entry.Discount = entry.NDiscountTotal / entry.NTotal;
            if (config.Rounding == false)
                entry.Discount = entry.Discount.ToDiscount();
            // NTaxTotal is rebuilt from the scaled total. NTaxMoney itself is not recalculated, so
            // the edited value stays; in the example, 339 − 300 gives the same 39.
            entry.NTaxTotal = entry.NDiscountTotal * (taxMoneyNumber + entry.Tax / percentThan);
            if (config.Rounding == false)
                entry.NTaxTotal = entry.NTaxTotal.ToTotal();
            if (entry.MQty != decimal.Zero)
                entry.NMTaxPrice = entry.NTaxTotal / entry.MQty;
            // The NMTaxPrice bit is set for the same reason as NMDiscountPrice above.
            State |= NumericState.NMTaxPrice;
            if (config.Rounding == false)
                entry.NMTaxPrice = entry.NMTaxPrice.ToPrice();

            // Converts through getStandardMoney, so BasisType is consulted here.
            NTaxMoneyToTaxMoney(entry);
            NDiscountTotalToDiscountTotal(entry);
            NTaxTotalToTaxTotal(entry);

            // With MQty, the remaining prices are rebuilt from totals while the two flagged NM
            // prices are kept. Without MQty, NTotalToMQty needs a non-zero NMPrice.
            if (entry.MQty != null) {
                AllTotalToPrice(entry);
            }
            else if (entry.NMDiscountPrice != null) {
                NTotalToMQty(entry);
                MQtyToQty(entry);
                QtyToFloatQty(entry);
            }

            if(config.Rounding) {
                FormatPrice(entry);
                FormatTotal(entry);
                FormatQty(entry);
                FormatDiscount(entry);
            }
        }

        /// <summary>
        /// Spreads a new NTaxTotal backwards: NDiscountTotal = NTaxTotal / (1 + Tax / 100), then
        /// NTotal = NDiscountTotal / Discount, then the standard totals. For example, 226 at Tax 13
        /// gives 200, and 250 at Discount 0.8.
        /// </summary>
        public void AllNTaxTotalChange(IBillCalculatorEntity entry) {
            State = NumericState.None;
            NTaxTotalToNDiscountTotal(entry);
            NDiscountTotalToNTotal(entry);
            NTotalToTotal(entry);
            NDiscountTotalToDiscountTotal(entry);
            NTaxTotalToTaxTotal(entry);
            TaxMoney(entry);
            NTaxMoney(entry);

            // With MQty every price comes from the totals. Otherwise a quantity is recovered
            // through NTotalToMQty when NMPrice is set and non-zero.
            if (entry.MQty != null) {
                AllTotalToPrice(entry);
            }
            else if (entry.NTotal != null) {
                NTotalToMQty(entry);
                MQtyToQty(entry);
                QtyToFloatQty(entry);
            }

            if(config.Rounding) {
                FormatPrice(entry);
                FormatTotal(entry);
                FormatQty(entry);
                FormatDiscount(entry);
            }
        }

        /// <summary>
        /// Spreads a new NTotal forwards: NDiscountTotal = NTotal × Discount, then the tax and
        /// standard-currency totals. For example, 200 × 0.8 = 160, then 160 × 1.13 = 180.8.
        /// </summary>
        public void AllNTotalChange(IBillCalculatorEntity entry) {
            State = NumericState.None;
            NTotalToNDiscountTotal(entry);
            NDiscountTotalToNTaxTotal(entry);
            NTotalToTotal(entry);
            NDiscountTotalToDiscountTotal(entry);
            NTaxTotalToTaxTotal(entry);
            NTaxMoney(entry);
            TaxMoney(entry);

            // Without MQty but with NMPrice, NDiscountTotalToMQty divides by NMDiscountPrice, and
            // leaves MQty untouched when that price is null or zero.
            if (entry.MQty != null) {
                AllTotalToPrice(entry);
            }
            else if (entry.NMPrice != null) {
                NDiscountTotalToMQty(entry);
                MQtyToQty(entry);
                QtyToFloatQty(entry);
            } 

            if(config.Rounding) {
                FormatPrice(entry);
                FormatTotal(entry);
                FormatQty(entry);
                FormatDiscount(entry);
            }
        }

        /// <summary>
        /// Spreads a new standard unit price. With Qty, Total = Price × Qty and the other totals
        /// follow. State starts as Price, so AllTotalToPrice keeps it.
        /// </summary>
        public void AllPriceChange(IBillCalculatorEntity entry) {
            State = NumericState.Price;
            if (entry.Qty != null) {
                PriceToTotal(entry);
                TotalToDiscountTotal(entry);
                DiscountTotalToTaxTotal(entry);
                TotalToNTotal(entry);
                DiscountTotalToNDiscountTotal(entry);
                // The original-currency tax total is built here from NDiscountTotal, whereas
                // AllMPriceChange converts it from TaxTotal.
                NDiscountTotalToNTaxTotal(entry);
                NTaxMoney(entry);
                TaxMoney(entry);
            }

            // A missing Qty is Total / Price, e.g. 120 / 2 = 60, and MQty = Qty / MUnitRate
            // follows.
            if (entry.Total != null) {
                if (entry.Qty == null) {
                    TotalToQty(entry);
                    QtyToMQty(entry);
                    QtyToFloatQty(entry);
                }

                AllTotalToPrice(entry);
            }
            else {
                // Price-only chain: MPrice = Price × MUnitRate, e.g. 2 × 12 = 24, runs before the
                // M discount and tax prices that read it.
                PriceToMPrice(entry);
                MPriceToMDiscountPrice(entry);
                MDiscountPriceToMTaxPrice(entry);
                PriceToDiscountPrice(entry);
                DiscountPriceToTaxPrice(entry);
                PriceToNPrice(entry);
                MPriceToNMPrice(entry);
                DiscountPriceToNDiscountPrice(entry);
                MDiscountPriceToNMDiscountPrice(entry);
                MTaxPriceToNMTaxPrice(entry);
                TaxPriceToNTaxPrice(entry);
            }

            if(config.Rounding) {
                FormatPrice(entry);
                FormatTotal(entry);
                FormatQty(entry);
                FormatDiscount(entry);
            }
        }

        /// <summary>
        /// Decides what stays fixed when a quantity changes, using the buy or sale rule that
        /// matches the bill type. Rule 0 keeps NMPrice, or NTotal when there is no price. Rule 1
        /// keeps the discount price or the discounted total, and rule 2 keeps the tax-inclusive
        /// price or total. The kept value is re-entered through its own change method.
        /// </summary>
        public void AllqtyChange(IBillCalculatorEntity entry) {
            var baseUnitCalcuRule = config.BuyBaseCalcuRule;
            var sellUnitCalcuRule = config.SaleBaseCalcuRule;
          
            // The rules are tried in the order 0, 1, 2. A matching rule with neither of its two
            // fields set falls through to the next test and finally to the default below.
            if ((baseUnitCalcuRule == 0 && IsBuyBill(entry.BillType)) || (sellUnitCalcuRule == 0 && IsSaleBill(entry.BillType))) {
                // The price wins over the total. For example, with NMPrice 50 and MQty now 3,
                // NMPriceChange gives NTotal 150. With only NTotal, NTotalChange keeps the total,
                // and AllTotalToPrice recomputes the price for the new quantity. These calls run
                // InitializeEntry again and replace State.
                if (entry.NTotal != null || entry.NMPrice != null) {
                    if(entry.NMPrice != null) {
                        NMPriceChange(entry);
                    } else if(entry.NTotal != null) {
                        NTotalChange(entry);
                    }
                    return;
                }
            }
            if ((baseUnitCalcuRule == 1 && IsBuyBill(entry.BillType)) || (sellUnitCalcuRule == 1 && IsSaleBill(entry.BillType))) {
                if (entry.NDiscountTotal != null || entry.NMDiscountPrice != null) {
                    if(entry.NMDiscountPrice != null) {
                        NMDiscountPriceChange(entry);
                    } else if(entry.NDiscountTotal != null) {
                        NDiscountTotalChange(entry);
                    }
                    return;
                }
            }
            if ((baseUnitCalcuRule == 2 && IsBuyBill(entry.BillType)) || (sellUnitCalcuRule == 2 && IsSaleBill(entry.BillType))) {
                if (entry.NTaxTotal != null || entry.NMTaxPrice != null) {
                    if(entry.NMTaxPrice != null) {
                        NMTaxPriceChange(entry);
                    } else if(entry.NTaxTotal != null) {
                        NTaxTotalChange(entry);
                    }
                    return;
                }
            }
    
            // This default applies when no rule did: the NM price is kept and every total is
            // recomputed from MQty × NMPrice. The NMPrice bit is added only after the totals are
            // done.
            if (entry.NMPrice != null) {
                MQtyToNTotal(entry);
                NTotalToNDiscountTotal(entry);
                NDiscountTotalToNTaxTotal(entry);
                NTotalToTotal(entry);
                NDiscountTotalToDiscountTotal(entry);
                NTaxTotalToTaxTotal(entry);
                NTaxMoney(entry);
                TaxMoney(entry);

                State |= NumericState.NMPrice;
            }

            if(config.Rounding) {
                FormatPrice(entry);
                FormatTotal(entry);
                FormatQty(entry);
                FormatDiscount(entry);
            }
        }

        /// <summary>
        /// Returns true when every bit of the given flags is set in the instance State. The
        /// parameter shadows the property, so the property has to be read as this.State.
        /// </summary>
        private bool containState(NumericState State) => ((this.State & State) == State);

        /// <summary>
        /// Derives every price from the totals and quantities. It skips any price whose State bit
        /// is already set, so the edited field and prices derived earlier in the same call stay as
        /// they are. The order matters, because a To*Price method may copy a sibling flagged
        /// earlier in the same list when MUnitRate, Rate or Discount is 1 or Tax is 0.
        /// </summary>
        public void AllTotalToPrice(IBillCalculatorEntity entry) {
            int buyBuleRule = config.BuyBaseCalcuRule;
            int sellBuleRule = config.SaleBaseCalcuRule;

            // Rule 0 starts from the undiscounted NM price. For example, with Rate 1,
            // NTotalToNMPrice computes NMPrice = NTotal / MQty and flags it. NTotalToMPrice can
            // then find Rate 1 and copy NMPrice instead of dividing again.
            if ((buyBuleRule == 0 && IsBuyBill(entry.BillType)) || (sellBuleRule == 0 && IsSaleBill(entry.BillType))) {
                if (!containState(NumericState.NMPrice)) NTotalToNMPrice(entry);
                if (!containState(NumericState.NMDiscountPrice)) NDiscountTotalToNMDiscountPrice(entry);
                if (!containState(NumericState.NMTaxPrice)) NTaxTotalToNMTaxPrice(entry);
                if (!containState(NumericState.MPrice)) NTotalToMPrice(entry);
                if (!containState(NumericState.MDiscountPrice)) NDiscountTotalToMDiscountPrice(entry);
                // The M and standard tax prices read the standard TaxTotal; the other prices read
                // original-currency totals.
                if (!containState(NumericState.MTaxPrice)) TaxTotalToMTaxPrice(entry);
                if (!containState(NumericState.NPrice)) NTotalToNPrice(entry);
                if (!containState(NumericState.NDiscountPrice)) NDiscountTotalToNDiscountPrice(entry);
                if (!containState(NumericState.NTaxPrice)) NTaxTotalToNTaxPrice(entry);
                if (!containState(NumericState.Price)) NTotalToPrice(entry);
                if (!containState(NumericState.DiscountPrice)) NDiscountTotalToDiscountPrice(entry);
                if (!containState(NumericState.TaxPrice))
                {
                   TaxTotalToTaxPrice(entry);
                }
            }
            else if ((buyBuleRule == 1 && IsBuyBill(entry.BillType)) || (sellBuleRule == 1 && IsSaleBill(entry.BillType))) {
                // Rules 1 and 2 use the same order, starting from the NM discount price.
                if (!containState(NumericState.NMDiscountPrice)) NDiscountTotalToNMDiscountPrice(entry);
                if (!containState(NumericState.NMTaxPrice)) NTaxTotalToNMTaxPrice(entry);
                if (!containState(NumericState.NMPrice)) NTotalToNMPrice(entry);
                if (!containState(NumericState.MDiscountPrice)) NDiscountTotalToMDiscountPrice(entry);
                if (!containState(NumericState.MTaxPrice)) TaxTotalToMTaxPrice(entry);
                if (!containState(NumericState.MPrice)) NTotalToMPrice(entry);
                if (!containState(NumericState.NDiscountPrice)) NDiscountTotalToNDiscountPrice(entry);
                if (!containState(NumericState.NTaxPrice)) NTaxTotalToNTaxPrice(entry);
                if (!containState(NumericState.NPrice)) NTotalToNPrice(entry);
                if (!containState(NumericState.DiscountPrice)) NDiscountTotalToDiscountPrice(entry);
                if (!containState(NumericState.TaxPrice)) TaxTotalToTaxPrice(entry);
                if (!containState(NumericState.Price)) NTotalToPrice(entry);
            }
            else if ((buyBuleRule == 2 && IsBuyBill(entry.BillType)) || (sellBuleRule == 2 && IsSaleBill(entry.BillType))) {
                if (!containState(NumericState.NMDiscountPrice)) NDiscountTotalToNMDiscountPrice(entry);
                if (!containState(NumericState.NMTaxPrice)) NTaxTotalToNMTaxPrice(entry);
                if (!containState(NumericState.NMPrice)) NTotalToNMPrice(entry);
                if (!containState(NumericState.MDiscountPrice)) NDiscountTotalToMDiscountPrice(entry);
                if (!containState(NumericState.MTaxPrice)) TaxTotalToMTaxPrice(entry);
                if (!containState(NumericState.MPrice)) NTotalToMPrice(entry);
                if (!containState(NumericState.NDiscountPrice)) NDiscountTotalToNDiscountPrice(entry);
                if (!containState(NumericState.NTaxPrice)) NTaxTotalToNTaxPrice(entry);
                if (!containState(NumericState.NPrice)) NTotalToNPrice(entry);
                if (!containState(NumericState.DiscountPrice)) NDiscountTotalToDiscountPrice(entry);
                if (!containState(NumericState.TaxPrice)) TaxTotalToTaxPrice(entry);
                if (!containState(NumericState.Price)) NTotalToPrice(entry);
            }
            else {
                // No rule matched. For bill types that isGoodsCostPriceBill accepts, every other
                // price is converted from Price without consulting State. Otherwise the rule 0
                // order applies.
                if (isGoodsCostPriceBill(entry.BillType)) {
                    PriceToNPrice(entry);
                    PriceToMPrice(entry);
                    PriceToDiscountPrice(entry);
                    MPriceToMDiscountPrice(entry);
                    MPriceToNMPrice(entry);

                    DiscountPriceToTaxPrice(entry);
                    DiscountPriceToNDiscountPrice(entry);
                    MDiscountPriceToNMDiscountPrice(entry);
                    MDiscountPriceToMTaxPrice(entry);
                    MTaxPriceToNMTaxPrice(entry);
                    TaxPriceToNTaxPrice(entry);
                } else {
                    if (!containState(NumericState.NMPrice)) NTotalToNMPrice(entry);
                    if (!containState(NumericState.NMDiscountPrice)) NDiscountTotalToNMDiscountPrice(entry);
                    if (!containState(NumericState.NMTaxPrice)) NTaxTotalToNMTaxPrice(entry);
                    if (!containState(NumericState.MPrice)) NTotalToMPrice(entry);
                    if (!containState(NumericState.MDiscountPrice)) NDiscountTotalToMDiscountPrice(entry);
                    if (!containState(NumericState.MTaxPrice)) TaxTotalToMTaxPrice(entry);
                    if (!containState(NumericState.NPrice)) NTotalToNPrice(entry);
                    if (!containState(NumericState.NDiscountPrice)) NDiscountTotalToNDiscountPrice(entry);
                    if (!containState(NumericState.NTaxPrice)) NTaxTotalToNTaxPrice(entry);
                    if (!containState(NumericState.Price)) NTotalToPrice(entry);
                    if (!containState(NumericState.DiscountPrice)) NDiscountTotalToDiscountPrice(entry);
                    if (!containState(NumericState.TaxPrice)) TaxTotalToTaxPrice(entry);
                }
            }
        }

        /// <summary>
        /// Runs the same conversions as AllTotalToPrice without the rule branches, grouped by
        /// family: standard prices first, then N, then M, then NM.
        /// </summary>
        public void AllTotalToPriceToTest(IBillCalculatorEntity entry) {

            if (!containState(NumericState.Price)) NTotalToPrice(entry);
            if (!containState(NumericState.DiscountPrice)) NDiscountTotalToDiscountPrice(entry);
            if (!containState(NumericState.TaxPrice)) TaxTotalToTaxPrice(entry);

            if (!containState(NumericState.NPrice)) NTotalToNPrice(entry);
            if (!containState(NumericState.NDiscountPrice)) NDiscountTotalToNDiscountPrice(entry);
            if (!containState(NumericState.NTaxPrice)) NTaxTotalToNTaxPrice(entry);

            if (!containState(NumericState.MPrice)) NTotalToMPrice(entry);
            if (!containState(NumericState.MDiscountPrice)) NDiscountTotalToMDiscountPrice(entry);
            if (!containState(NumericState.MTaxPrice)) TaxTotalToMTaxPrice(entry);

            if (!containState(NumericState.NMPrice)) NTotalToNMPrice(entry);
            if (!containState(NumericState.NMDiscountPrice)) NDiscountTotalToNMDiscountPrice(entry);
            if (!containState(NumericState.NMTaxPrice)) NTaxTotalToNMTaxPrice(entry);
        }

        /// <summary>
        /// Refreshes the four discount prices and skips flagged ones. With NDiscountTotal and MQty
        /// they come from the total; otherwise, when NMPrice is set, they come from the
        /// undiscounted prices times Discount.
        /// </summary>
        public void CalculateAllDiscountPrice(IBillCalculatorEntity entry) {
            if (entry.NDiscountTotal != null && entry.MQty != null) {
                if (!containState(NumericState.NMDiscountPrice)) NDiscountTotalToNMDiscountPrice(entry);
                if (!containState(NumericState.NDiscountPrice)) NDiscountTotalToNDiscountPrice(entry);
                if (!containState(NumericState.DiscountPrice)) NDiscountTotalToDiscountPrice(entry);
                if (!containState(NumericState.MDiscountPrice)) NDiscountTotalToMDiscountPrice(entry);
            }
            else if (entry.NMPrice != null) {
                // NPriceToNDiscountPrice reads NPrice as it is already on the entry. The M and
                // standard discount prices are converted from the original-currency ones set just
                // before them.
                if (!containState(NumericState.NMDiscountPrice)) NMPriceToNMDiscountPrice(entry);
                if (!containState(NumericState.NDiscountPrice)) NPriceToNDiscountPrice(entry);
                if (!containState(NumericState.MDiscountPrice)) NMDiscountPriceToMDiscountPrice(entry);
                if (!containState(NumericState.DiscountPrice)) NDiscountPriceToDiscountPrice(entry);
            }
        }

        /// <summary>
        /// Refreshes the four tax-inclusive prices and skips flagged ones. They come from NTaxTotal
        /// when it and MQty are set, otherwise from the discount prices times 1 + Tax / 100.
        /// </summary>
        public void CalculateAllTaxPrice(IBillCalculatorEntity entry) {
            if (entry.NTaxTotal != null && entry.MQty != null) {
                if (!containState(NumericState.NTaxPrice)) NTaxTotalToNTaxPrice(entry);
                if (!containState(NumericState.NMTaxPrice)) NTaxTotalToNMTaxPrice(entry);
                if (!containState(NumericState.MTaxPrice)) TaxTotalToMTaxPrice(entry);
                if (!containState(NumericState.TaxPrice)) TaxTotalToTaxPrice(entry);
            }
            else if (entry.NMDiscountPrice != null) {
                // Each tax price here is built from the discount price of the same family, so
                // CalculateAllDiscountPrice has to run first when both are refreshed.
                if (!containState(NumericState.NMTaxPrice)) NMDiscountPriceToNMTaxPrice(entry);
                if (!containState(NumericState.NTaxPrice)) NDiscountPriceToNTaxPrice(entry);
                if (!containState(NumericState.MTaxPrice)) NMTaxPriceToMTaxPrice(entry);
                if (!containState(NumericState.TaxPrice)) NTaxPriceToTaxPrice(entry);
            }
        }

        /// <summary>
        /// Sets all twelve price fields to null. Quantities, Discount and Tax are left alone.
        /// </summary>
        public void ClearPrice(IBillCalculatorEntity entry) {
            entry.NMPrice = null;
            entry.MPrice = null;
            entry.NPrice = null;
            entry.Price = null;

            entry.NMDiscountPrice = null;
            entry.MDiscountPrice = null;
            entry.DiscountPrice = null;
            entry.NDiscountPrice = null;

            entry.NMTaxPrice = null;
            entry.MTaxPrice = null;
            entry.NTaxPrice = null;
            entry.TaxPrice = null;
        }

        /// <summary>
        /// Sets the three quantity fields to null; FloatUnitRate and MUnitRate are kept.
        /// </summary>
        public void ClearQty(IBillCalculatorEntity entry) {
            entry.Qty = null;
            entry.MQty = null;
            entry.FloatQty = null;
        }

        /// <summary>
        /// Sets the six totals and both tax amounts to null.
        /// </summary>
        public void ClearTotal(IBillCalculatorEntity entry) {
            entry.NTotal = null;
            entry.NDiscountTotal = null;
            entry.Total = null;
            entry.DiscountTotal = null;
            entry.NTaxTotal = null;
            entry.TaxTotal = null;
            entry.TaxMoney = null;
            entry.NTaxMoney = null;
        }

        /// <summary>
        /// Recomputes the standard-currency values after the currency or its rate changes, keeping
        /// the original-currency values. InitializeEntry first copies the new rate into entry.Rate.
        /// </summary>
        public void CurrencyChange(IBillCalculatorEntity entry) {
            State = NumericState.None;
            InitializeEntry(entry);

            // With totals present, the N prices are flagged as fixed, and the standard totals and
            // prices are recomputed from them. For example, with BasisType 0 and Rate 7,
            // getStandardMoney turns NTotal 100 into Total 700.
            if (entry.NTotal != null) {
                State |= NumericState.NPrice;
                State |= NumericState.NMPrice;
                State |= NumericState.NMDiscountPrice;
                State |= NumericState.NDiscountPrice;
                State |= NumericState.NMTaxPrice;
                State |= NumericState.NTaxPrice;

                NTotalToTotal(entry);
                NDiscountTotalToDiscountTotal(entry);
                NTaxTotalToTaxTotal(entry);
                // Only the standard tax amount is recomputed; NTaxMoney is in original currency
                // and does not change.
                TaxMoney(entry);

                // NTotalToPrice runs before NTotalToMPrice so that, with MUnitRate 1, the M price
                // can copy the Price that was just flagged.
                NTotalToPrice(entry);
                NTotalToMPrice(entry);
                NDiscountTotalToMDiscountPrice(entry);
                NDiscountTotalToDiscountPrice(entry);
                TaxTotalToMTaxPrice(entry);
                TaxTotalToTaxPrice(entry);
            }
            else {
                // Without totals, each standard price is a direct conversion of its N counterpart.
                NMPriceToMPrice(entry);
                NPriceToPrice(entry);
                NMDiscountPriceToMDiscountPrice(entry);
                NDiscountPriceToDiscountPrice(entry);
                NMTaxPriceToMTaxPrice(entry);
                NTaxPriceToTaxPrice(entry);
            }

            if (config.Rounding) {
                FormatPrice(entry);
                FormatTotal(entry);
                FormatQty(entry);
                FormatDiscount(entry);
            }
        }

        /// <summary>
        /// 折扣的改变
        /// </summary>
        /// <param name="entry"></param>
        public void DiscountChange(IBillCalculatorEntity entry) {
            // State is set to NMPrice before InitializeEntry, so the undiscounted NM price stays
            // fixed while the discounted values follow the new Discount.
            State = NumericState.NMPrice;
            InitializeEntry(entry);
            // For example, NTotal 200 at Discount 0.9 gives NDiscountTotal 180, and at Tax 13
            // NTaxTotal 203.4.
            if (entry.NTotal != null) {
                NTotalToNDiscountTotal(entry);//折扣额  
                NDiscountTotalToNTaxTotal(entry);//折扣含税额
                              
                NDiscountTotalToDiscountTotal(entry);//折扣额
                NTaxTotalToTaxTotal(entry);//折扣含税额
                NTaxMoney(entry);
                TaxMoney(entry);
            }

            // Discount prices are refreshed before tax prices, because the tax-price fallback
            // reads NMDiscountPrice and NDiscountPrice.
            CalculateAllDiscountPrice(entry);
            CalculateAllTaxPrice(entry);

            if (config.Rounding) {
                FormatPrice(entry);
                FormatTotal(entry);
                FormatQty(entry);
                FormatDiscount(entry);
            }

            SetAssistantUnit(entry);
        }

        /// <summary>
        /// “折扣单价”的改变
        /// </summary>
        /// <param name="entry"></param>
        public void DiscountPriceChange(IBillCalculatorEntity entry) {
            // Entry point for a DiscountPrice edit. It tests DiscountPrice for null and passes
            // the work to AllDiscountPriceChange.
            InitializeEntry(entry);
            if (entry.DiscountPrice == null) {
                // Only prices and totals are cleared; quantities stay on the entry.
                ClearPrice(entry);
                ClearTotal(entry);
            }
            else//具体改数量或是总额，跟单据类型，设置有关
            {
                AllDiscountPriceChange(entry);
            }
            //不对辅计量做处理，单据自行处理辅计量的价格问题
            SetAssistantUnit(entry);
        }

        /// <summary>
        /// 折扣单价 变 折扣额
        /// </summary>
        /// <param name="entry"></param>
        public void DiscountPriceToDiscountTotal(IBillCalculatorEntity entry) {
            // The result is null if either DiscountPrice or Qty is null; e.g. 8 × 10 = 80.
            entry.DiscountTotal = entry.DiscountPrice * entry.Qty;
            if (config.Rounding == false)
                entry.DiscountTotal = entry.DiscountTotal.ToTotal();
        }

        /// <summary>
        /// 根据结算比率将核算金额转换为原位金额
        /// </summary>
        /// <param name="money"></param>
        /// <returns></returns>
        private decimal? getOriginalMoney(decimal? money) {
            // Converts standard to original currency. The input is returned unchanged when it is
            // null, when there is no currency, or when the currency CID is zero or less. BasisType
            // 0 divides by Rate and any other value multiplies, so 700 at Rate 7 becomes 100 under
            // BasisType 0.
            if (money == null) {
                return money;
            }
            CurrencyBaseInfoEntity currency = config.Currency;
            if (currency == null || currency.CID <= 0) {
                return money;
            }
            if (currency.BasisType != 0) {
                return money * currency.Rate;
            }
            
            return money / currency.Rate;
        }

        /// <summary>
        /// 根据结算比率将原位金额转换为核算金额
        /// </summary>
        /// <param name="money"></param>
        /// <returns></returns>
        private decimal? getStandardMoney(decimal? money)
        {
            // Converts original to standard currency. Only a null currency skips the conversion;
            // CID is not checked. BasisType 1 divides by Rate and any other value multiplies, so
            // for BasisType 0 or 1 this reverses getOriginalMoney; e.g. 100 at Rate 7 becomes 700
            // under BasisType 0.
            if (money == null)
            {
                return money;
            }
            CurrencyBaseInfoEntity currency = config.Currency;
            if (currency == null)
            {
                return money;
            }

            if (currency.BasisType != 1)
            {
                return money * currency.Rate;
            }
            return money / currency.Rate;
        }

        /// <summary>
        /// 折扣单价 变 M折扣单价
        /// </summary>
        /// <param name="entry"></param>
        public void DiscountPriceToMDiscountPrice(IBillCalculatorEntity entry) {
            // Sets MDiscountPrice from DiscountPrice: DiscountPrice * MUnitRate.
            State |= NumericState.MDiscountPrice;

            entry.MDiscountPrice = entry.DiscountPrice * entry.MUnitRate;
            if (config.Rounding == false)
                entry.MDiscountPrice = entry.MDiscountPrice.ToPrice();
        }

        /// <summary>
        /// 折扣单价 变 N折扣单价
        /// </summary>
        /// <param name="entry"></param>
        public void DiscountPriceToNDiscountPrice(IBillCalculatorEntity entry) {
            // NDiscountPrice is the original-currency form of DiscountPrice. Its State bit is set
            // even when the result is null.
            State |= NumericState.NDiscountPrice;

            entry.NDiscountPrice = getOriginalMoney(entry.DiscountPrice);
            if (config.Rounding == false)
                entry.NDiscountPrice = entry.NDiscountPrice.ToPrice();
        }

        /// <summary>
        /// 折扣单价 变 单价
        /// </summary>
        /// <param name="entry"></param>
        public void DiscountPriceToPrice(IBillCalculatorEntity entry) {
            // Undoes the discount, e.g. 8 / 0.8 = 10. A null or zero Discount gives a Price of 0
            // instead of a division.
            State |= NumericState.Price;
            if (entry.Discount.IsNullOrZero()) {
                entry.Price = decimal.Zero;
                return;
            }
            entry.Price = entry.DiscountPrice / entry.Discount;
            if (config.Rounding == false)
                entry.Price = entry.Price.ToPrice();
        }

        /// <summary>
        /// 折扣单价 变 折扣含税单价
        /// </summary>
        /// <param name="entry"></param>
        public void DiscountPriceToTaxPrice(IBillCalculatorEntity entry) {
            // Tax is a percentage: TaxPrice = DiscountPrice × (1 + Tax / 100), e.g. 8 × 1.13 =
            // 9.04.
            int taxMoneyNumber = 1;
            int percentThan = 100;
            State |= NumericState.TaxPrice;
            entry.TaxPrice = entry.DiscountPrice * (taxMoneyNumber + entry.Tax / percentThan);
            if (config.Rounding == false)
                entry.TaxPrice = entry.TaxPrice.ToPrice();
        }

        /// <summary>
        /// 折扣额的改变
        /// </summary>
        /// <param name="entry"></param>
        public void DiscountTotalChange(IBillCalculatorEntity entry) {
            // Same pattern as the other entry points: fill defaults, then either clear or
            // recalculate.
            InitializeEntry(entry);

            // A cleared DiscountTotal clears prices and totals.
            if (entry.DiscountTotal == null) {
                ClearPrice(entry);
                ClearTotal(entry);
            }
            else//具体改数量或是总额，跟单据类型，设置有关
            {
                AllDiscountTotalChange(entry);
            }
            //不对辅计量做处理，单据自行处理辅计量的价格问题
            SetAssistantUnit(entry);
        }

        /// <summary>
        /// 折扣额 变 M数量
        /// </summary>
        /// <param name="entry"></param>
        public void DiscountTotalToMQty(IBillCalculatorEntity entry) {
            // MQty = DiscountTotal / MDiscountPrice, e.g. 120 / 24 = 5. A null or zero price
            // leaves MQty as it was.
            if (entry.MDiscountPrice.IsNullOrZero()) {
                return;
            }
            entry.MQty = entry.DiscountTotal / entry.MDiscountPrice;
            if (config.Rounding == false)
                entry.MQty = entry.MQty.ToQty();
        }

        /// <summary>
        /// 折扣额 变 N折扣额
        /// </summary>
        /// <param name="entry"></param>
        public void DiscountTotalToNDiscountTotal(IBillCalculatorEntity entry) {
            // Converted through getOriginalMoney, so an entry without a currency keeps the same
            // number.
            entry.NDiscountTotal = getOriginalMoney(entry.DiscountTotal);
            if (config.Rounding == false)
                entry.NDiscountTotal = entry.NDiscountTotal.ToTotal();
        }

        /// <summary>
        /// 折扣额 变 含税额
        /// </summary>
        /// <param name="entry"></param>
        public void DiscountTotalToTaxTotal(IBillCalculatorEntity entry) {
            // With the TaxPrice style and NTaxTotal set, TaxTotal is converted from NTaxTotal and
            // that method applies its own To* step. Otherwise TaxTotal = DiscountTotal × (1 + Tax
            // / 100), e.g. 80 × 1.13 = 90.4.
            int taxMoneyNumber = 1;
            int percentThan = 100;
            if (entry.PriceStyle == PriceStyle.TaxPrice && entry.NTaxTotal != null) {
                NTaxTotalToTaxTotal(entry);
                return;
            }
            else {
                entry.TaxTotal = entry.DiscountTotal * (taxMoneyNumber + entry.Tax / percentThan);
            }

            if (config.Rounding == false)
                entry.TaxTotal = entry.TaxTotal.ToTotal();
        }

        /// <summary>
        /// 折扣额 变 额
        /// </summary>
        /// <param name="entry"></param>
        public void DiscountTotalToTotal(IBillCalculatorEntity entry) {
            // Total = DiscountTotal / Discount, e.g. 80 / 0.8 = 100. A null or zero Discount sets
            // Total to 0.
            if (entry.Discount.IsNullOrZero()) {
                entry.Total = decimal.Zero;
                return;
            }
            entry.Total = entry.DiscountTotal / entry.Discount;
            if (config.Rounding == false)
                entry.Total = entry.Total.ToTotal();
        }

        /// <summary>
        /// 辅数量的改变
        /// </summary>
        /// <param name="entry"></param>
        public void FloatQtyChange(IBillCalculatorEntity entry) {
            // A null FloatQty does nothing, not even the Format calls.
            if (entry.FloatQty == null) {
                return;
            }
            // A zero FloatQty zeroes the rate. With no Qty, Qty is derived from FloatQty and a
            // full QtyChange follows. Otherwise Qty stays and the rate is recomputed, e.g. Qty 24
            // with FloatQty 2 gives a rate of 12.
            if (entry.FloatQty == decimal.Zero) {
                entry.FloatUnitRate = decimal.Zero;
            }
            else if (entry.Qty.IsNullOrZero()) {
                FloatQtyToQty(entry);
                QtyChange(entry);
            }
            else
                entry.FloatUnitRate = (entry.Qty / entry.FloatQty).ToTranslateRate();

            if (config.Rounding) {
                FormatPrice(entry);
                FormatTotal(entry);
                FormatQty(entry);
                FormatDiscount(entry);
            }

            SetAssistantUnit(entry);
        }

        /// <summary>
        /// 辅数量 变 数量
        /// </summary>
        /// <param name="entry"></param>
        public void FloatQtyToQty(IBillCalculatorEntity entry) {
            // With no usable rate or FloatQty, Qty copies FloatQty as it is, including null or
            // zero. Otherwise Qty = FloatQty × FloatUnitRate, e.g. 2 × 12 = 24.
            if (entry.FloatUnitRate.IsNullOrZero() || entry.FloatQty.IsNullOrZero()) {
                entry.Qty = entry.FloatQty;
                return;
            }
            if (entry.FloatUnitRate == 1)//滚动单据，为了查询。
            {
                entry.Qty = entry.FloatQty;
                return;
            }
            entry.Qty = entry.FloatQty * entry.FloatUnitRate;
            if (config.Rounding == false)
                entry.Qty = entry.Qty.ToQty();
        }

        /// <summary>
        /// 辅单位转换率的改变
        /// </summary>
        /// <param name="entry"></param>
        public void FloatUnitRateChange(IBillCalculatorEntity entry) {
            // Keeps Qty and derives FloatQty = Qty / FloatUnitRate, e.g. 24 / 12 = 2. A null or
            // zero rate or Qty sets FloatQty to 0, and a rate of 1 copies Qty.
            if (entry.FloatUnitRate.IsNullOrZero() || entry.Qty.IsNullOrZero()) {
                entry.FloatQty = decimal.Zero;
                return;
            }
            if (entry.FloatUnitRate == 1) {
                entry.FloatQty = entry.Qty;
                return;
            }
            entry.FloatQty = entry.Qty / entry.FloatUnitRate;

            if (config.Rounding == false)
                entry.FloatQty = entry.FloatQty.ToQty();
        }

        /// <summary>
        /// 格式化折扣
        /// </summary>
        /// <param name="entry"></param>
        public void FormatDiscount(IBillCalculatorEntity entry) {
            // Part of the Format group that runs when Rounding is on; with Rounding off, each step
            // has already applied ToDiscount.
            entry.Discount = entry.Discount.ToDiscount();
        }

        /// <summary>
        /// 格式化单价
        /// </summary>
        /// <param name="entry"></param>
        public void FormatPrice(IBillCalculatorEntity entry) {
            // Applies ToPrice to all twelve price fields, null ones included.
            entry.NMPrice = entry.NMPrice.ToPrice();
            entry.MPrice = entry.MPrice.ToPrice();
            entry.NPrice = entry.NPrice.ToPrice();
            entry.Price = entry.Price.ToPrice();

            entry.NMDiscountPrice = entry.NMDiscountPrice.ToPrice();
            entry.MDiscountPrice = entry.MDiscountPrice.ToPrice();
            entry.DiscountPrice = entry.DiscountPrice.ToPrice();
            entry.NDiscountPrice = entry.NDiscountPrice.ToPrice();

            entry.NMTaxPrice = entry.NMTaxPrice.ToPrice();
            entry.MTaxPrice = entry.MTaxPrice.ToPrice();
            entry.NTaxPrice = entry.NTaxPrice.ToPrice();
            entry.TaxPrice = entry.TaxPrice.ToPrice();
        }

        /// <summary>
        /// 格式化数量
        /// </summary>
        /// <param name="entry"></param>
        public void FormatQty(IBillCalculatorEntity entry) {
            // Covers only the three quantities; FloatUnitRate and MUnitRate are left as they are.
            entry.Qty = entry.Qty.ToQty();
            entry.MQty = entry.MQty.ToQty();
            entry.FloatQty = entry.FloatQty.ToQty();
        }

        /// <summary>
        /// 格式化额
        /// </summary>
        /// <param name="entry"></param>
        public void FormatTotal(IBillCalculatorEntity entry) {
            // Applies ToTotal to all six totals and both tax amounts.
            entry.NTotal = entry.NTotal.ToTotal();
            entry.NDiscountTotal = entry.NDiscountTotal.ToTotal();
            entry.Total = entry.Total.ToTotal();
            entry.DiscountTotal = entry.DiscountTotal.ToTotal();
            entry.NTaxTotal = entry.NTaxTotal.ToTotal();
            entry.TaxTotal = entry.TaxTotal.ToTotal();
            entry.TaxMoney = entry.TaxMoney.ToTotal();
            entry.NTaxMoney = entry.NTaxMoney.ToTotal();
        }

        /// <summary>
        /// 计算状态，及一些前值的预处理。
        /// </summary>
        /// <param name="entry"></param>
        public void InitializeEntry(IBillCalculatorEntity entry) {
            // Fills defaults and syncs Qty with MQty before a recalculation. It reads State, so
            // the flags present when it runs matter. QtyChange, MQtyChange, DiscountChange,
            // CurrencyChange and TaxChange assign State first; the other entry points call it with
            // State as the previous call left it.
            CurrencyBaseInfoEntity currency = config.Currency;
            // Rate falls back to 1 when no currency is configured.
            decimal rate = decimal.One;
            if (currency != null) {
                rate = currency.Rate;
            }
            entry.Rate = rate;
            entry.Discount = entry.Discount ?? config.Discount ?? decimal.One;//在单据中折扣是0是无效的
            // Tax defaults to the configured percentage and then to 0; MUnitRate defaults to 1.
            entry.Tax = entry.Tax ?? config.Tax ?? decimal.Zero;
            entry.MUnitRate = entry.MUnitRate ?? decimal.One;
            // A missing or zero Qty is rebuilt from MQty unless Qty is the value being edited,
            // e.g. MQty 2 with MUnitRate 12 gives Qty 24. The State check keeps a zero typed into
            // Qty from being overwritten.
            if (entry.MQty != null && entry.Qty.IsNullOrZero() && !containState(NumericState.Qty)) {
                MQtyToQty(entry);
            }

            // Then a missing or zero MQty is rebuilt from Qty in the same way, unless MQty is the
            // value being edited.
            if (entry.Qty != null && entry.MQty.IsNullOrZero() && !containState(NumericState.MQty)) {
                QtyToMQty(entry);
            }
            // PriceStyle is reset to InputPrice on every call, so the TaxPrice branches in the
            // conversion methods apply only if it is changed after this point.
            entry.PriceStyle = PriceStyle.InputPrice;
        }

        /// <summary>
        /// M折扣单价 变 折扣单价
        /// </summary>
        /// <param name="entry"></param>
        public void MDiscountPriceToDiscountPrice(IBillCalculatorEntity entry) {
            // DiscountPrice = MDiscountPrice / MUnitRate. A null or zero MUnitRate gives 0.
            State |= NumericState.DiscountPrice;
            if (entry.MUnitRate.IsNullOrZero()) {
                entry.DiscountPrice = decimal.Zero;
                return;
            }

            entry.DiscountPrice = entry.MDiscountPrice / entry.MUnitRate;
            if (config.Rounding == false)
                entry.DiscountPrice = entry.DiscountPrice.ToPrice();
        }

        /// <summary>
        /// M折扣单价 变 M单价
        /// </summary>
        /// <param name="entry"></param>
        public void MDiscountPriceToMPrice(IBillCalculatorEntity entry) {
            // MPrice = MDiscountPrice / Discount. A null or zero Discount gives 0.
            State |= NumericState.MPrice;

            if (entry.Discount.IsNullOrZero()) {
                entry.MPrice = decimal.Zero;
                return;
            }

            entry.MPrice = entry.MDiscountPrice / entry.Discount;
            if (config.Rounding == false)
                entry.MPrice = entry.MPrice.ToPrice();
        }

        /// <summary>
        /// M折扣单价 变 M含税单价
        /// </summary>
        /// <param name="entry"></param>
        public void MDiscountPriceToMTaxPrice(IBillCalculatorEntity entry) {
            // With the TaxPrice style, the M tax price is the standard form of NMTaxPrice.
            // Otherwise it is MDiscountPrice × (1 + Tax / 100), e.g. 24 × 1.13 = 27.12.
            int taxMoneyNumber = 1;
            int percentThan = 100;

            State |= NumericState.MTaxPrice;
            if (entry.PriceStyle == PriceStyle.TaxPrice) {
                entry.MTaxPrice = getStandardMoney(entry.NMTaxPrice);

                if (config.Rounding == false)
                    entry.MTaxPrice = entry.MTaxPrice.ToPrice();

                return;
            }
            entry.MTaxPrice = entry.MDiscountPrice * (taxMoneyNumber + entry.Tax / percentThan);

            if (config.Rounding == false)
                entry.MTaxPrice = entry.MTaxPrice.ToPrice();

        }

        /// <summary>
        /// M折扣单价 变 NM折扣单价
        /// </summary>
        /// <param name="entry"></param>
        public void MDiscountPriceToNMDiscountPrice(IBillCalculatorEntity entry) {
            // Original-currency form of MDiscountPrice.
            State |= NumericState.NMDiscountPrice;
            entry.NMDiscountPrice = getOriginalMoney(entry.MDiscountPrice);
            if (config.Rounding == false)
                entry.NMDiscountPrice = entry.NMDiscountPrice.ToPrice();
        }

        /// <summary>
        /// M单价的改变
        /// </summary>
        /// <param name="entry"></param>
        public void MPriceChange(IBillCalculatorEntity entry) {
            // A null MPrice clears prices and totals; any other value goes through
            // AllMPriceChange.
            InitializeEntry(entry);
            if (entry.MPrice == null) {
                ClearPrice(entry);
                ClearTotal(entry);
            }
            else
            {
                AllMPriceChange(entry);
            }

            SetAssistantUnit(entry);
        }

        /// <summary>
        /// M单价 变 M折扣单价
        /// </summary>
        /// <param name="entry"></param>
        public void MPriceToMDiscountPrice(IBillCalculatorEntity entry) {
            // MDiscountPrice = MPrice × Discount, e.g. 24 × 0.8 = 19.2.
            State |= NumericState.MDiscountPrice;
            entry.MDiscountPrice = entry.MPrice * entry.Discount;
            if (config.Rounding == false)
                entry.MDiscountPrice = entry.MDiscountPrice.ToPrice();
        }

        /// <summary>
        /// M单价 变 NM单价
        /// </summary>
        /// <param name="entry"></param>
        public void MPriceToNMPrice(IBillCalculatorEntity entry) {
            State |= NumericState.NMPrice;
            entry.NMPrice = getOriginalMoney(entry.MPrice);
            if (config.Rounding == false)
                entry.NMPrice = entry.NMPrice.ToPrice();
        }

        /// <summary>
        /// M单价 变 单价
        /// </summary>
        /// <param name="entry"></param>
        public void MPriceToPrice(IBillCalculatorEntity entry) {
            // Price = MPrice / MUnitRate, e.g. 24 / 12 = 2. A null or zero MUnitRate gives 0.
            State |= NumericState.Price;
            if (entry.MUnitRate.IsNullOrZero()) {
                entry.Price = decimal.Zero;
                return;
            }
            entry.Price = entry.MPrice / entry.MUnitRate;
            if (config.Rounding == false)
                entry.Price = entry.Price.ToPrice();
        }

        /// <summary>
        /// M单价 变 额
        /// </summary>
        /// <param name="entry"></param>
        public void MPriceToTotal(IBillCalculatorEntity entry) {
            // If either operand is null, Total ends up null, both through this assignment and
            // through the lifted product below.
            if (entry.MPrice == null || entry.MQty == null) {
                entry.Total = null;
            }
            entry.Total = entry.MPrice * entry.MQty;
            if (config.Rounding == false)
                entry.Total = entry.Total.ToTotal();
        }

        /// <summary>
        /// M数量的改变
        /// </summary>
        /// <param name="entry"></param>
        public void MQtyChange(IBillCalculatorEntity entry) {
            // A null MQty clears the quantities and totals, keeps the prices and skips formatting.
            if (entry.MQty == null) {
                ClearQty(entry);
                ClearTotal(entry);
            }
            else {
                // State is set before InitializeEntry, so a zero typed into MQty is not rebuilt
                // from the old Qty. Then Qty = MQty × MUnitRate, e.g. 3 × 12 = 36, and
                // AllqtyChange decides what stays fixed.
                State = NumericState.MQty;
                InitializeEntry(entry);

                MQtyToQty(entry);
                QtyToFloatQty(entry);
                AllqtyChange(entry);

                if (config.Rounding) {
                    FormatPrice(entry);
                    FormatTotal(entry);
                    FormatQty(entry);
                    FormatDiscount(entry);
                }
            }

            SetAssistantUnit(entry);
        }

        /// <summary>
        /// M数量 变 N折扣含税额
        /// </summary>
        /// <param name="entry"></param>
        public void MQtyToNTaxTotal(IBillCalculatorEntity entry) {
            // NTaxTotal = MQty × NMTaxPrice, e.g. 2 × 113 = 226.
            entry.NTaxTotal = entry.MQty * entry.NMTaxPrice;
            if (config.Rounding == false)
                entry.NTaxTotal = entry.NTaxTotal.ToTotal();
        }

        /// <summary>
        /// M数量 变 N额
        /// </summary>
        /// <param name="entry"></param>
        public void MQtyToNTotal(IBillCalculatorEntity entry) {
            // NTotal = MQty × NMPrice, e.g. 4 × 50 = 200; the result is null if either is null.
            entry.NTotal = entry.MQty * entry.NMPrice;
            if (config.Rounding == false)
                entry.NTotal = entry.NTotal.ToTotal();
        }

        /// <summary>
        /// M数量 变 数量
        /// </summary>
        /// <param name="entry"></param>
        public void MQtyToQty(IBillCalculatorEntity entry) {
            // A null MQty makes both quantities null. Otherwise Qty = MQty × MUnitRate, and a null
            // MUnitRate gives a null Qty.
            if (entry.MQty == null) {
                entry.Qty = null;
                entry.MQty = null;
                return;
            }
            entry.Qty = entry.MQty * entry.MUnitRate;
            if (config.Rounding == false)
                entry.Qty = entry.Qty.ToQty();
        }

        /// <summary>
        /// M折扣含税单价 变 NM折扣含税单价
        /// </summary>
        /// <param name="entry"></param>
        public void MTaxPriceToNMTaxPrice(IBillCalculatorEntity entry) {
            // Original-currency form of MTaxPrice.
            State |= NumericState.NMTaxPrice;
            entry.NMTaxPrice = getOriginalMoney(entry.MTaxPrice);
            if (config.Rounding == false)
                entry.NMTaxPrice = entry.NMTaxPrice.ToPrice();
        }

        /// <summary>
        /// N折扣单价的改变
        /// </summary>
        /// <param name="entry"></param>
        public void NDiscountPriceChange(IBillCalculatorEntity entry) {
            // A null NDiscountPrice clears prices and totals; any other value goes through
            // AllNDiscontPriceChange.
            InitializeEntry(entry);
            if (entry.NDiscountPrice == null) {
                ClearPrice(entry);
                ClearTotal(entry);
            }
            else//具体改数量或是总额，跟单据类型，设置有关
            {
                AllNDiscontPriceChange(entry);
            }

            SetAssistantUnit(entry);
        }

        /// <summary>
        /// N折扣单价 变 折扣单价
        /// </summary>
        /// <param name="entry"></param>
        public void NDiscountPriceToDiscountPrice(IBillCalculatorEntity entry) {
            // Standard-currency form of NDiscountPrice.
            State |= NumericState.DiscountPrice;
            entry.DiscountPrice = getStandardMoney(entry.NDiscountPrice);
            if (config.Rounding == false)
                entry.DiscountPrice = entry.DiscountPrice.ToPrice();
        }

        /// <summary>
        /// N折扣单价 变 NM折扣单价
        /// </summary>
        /// <param name="entry"></param>
        public void NDiscountPriceToNMDiscountPrice(IBillCalculatorEntity entry) {
            // NMDiscountPrice = NDiscountPrice × MUnitRate, e.g. 8 × 12 = 96.
            State |= NumericState.NMDiscountPrice;
            entry.NMDiscountPrice = entry.NDiscountPrice * entry.MUnitRate;
            if (config.Rounding == false)
                entry.NMDiscountPrice = entry.NMDiscountPrice.ToPrice();
        }

        /// <summary>
        /// N折扣单价 变 N单价
        /// </summary>
        /// <param name="entry"></param>
        public void NDiscountPriceToNPrice(IBillCalculatorEntity entry) {
            // NPrice = NDiscountPrice / Discount. A null or zero Discount gives 0.
            State |= NumericState.NPrice;
            if (entry.Discount.IsNullOrZero()) {
                entry.NPrice = decimal.Zero;
                return;
            }
            entry.NPrice = entry.NDiscountPrice / entry.Discount;
            if (config.Rounding == false)
                entry.NPrice = entry.NPrice.ToPrice();
        }

        /// <summary>
        /// N折扣单价 变 N折扣含税单价
        /// </summary>
        /// <param name="entry"></param>
        public void NDiscountPriceToNTaxPrice(IBillCalculatorEntity entry) {
            // NTaxPrice = NDiscountPrice × (1 + Tax / 100), e.g. 8 × 1.13 = 9.04.
            int taxMoneyNumber = 1;
            int percentThan = 100;

            State |= NumericState.NTaxPrice;
            entry.NTaxPrice = entry.NDiscountPrice * (taxMoneyNumber + entry.Tax / percentThan);
            if (config.Rounding == false)
                entry.NTaxPrice = entry.NTaxPrice.ToPrice();
        }

        /// <summary>
        /// N折扣额的改变
        /// </summary>
        /// <param name="entry"></param>
        public void NDiscountTotalChange(IBillCalculatorEntity entry) {
            // A null NDiscountTotal clears prices and totals; any other value goes through
            // AllNDiscountTotalChange.
            InitializeEntry(entry);
            if (entry.NDiscountTotal == null) {
                ClearPrice(entry);
                ClearTotal(entry);
            }
            else
            {
                AllNDiscountTotalChange(entry);
            }

            SetAssistantUnit(entry);
        }

        /// <summary>
        /// N折扣额 变 折扣单价
        /// 增加数量判断，若数量为0，则折扣单价和折扣含税单价类字段保持不变。
        /// </summary>
        /// <param name="entry"></param>
        public void NDiscountTotalToDiscountPrice(IBillCalculatorEntity entry) {
            int percentThan = 1;
            // A null or zero Qty returns before the State bit is set, so the price stays as it was
            // and later steps may still fill it.
            if (entry.Qty.IsNullOrZero()) return;
            State |= NumericState.DiscountPrice;

            //设赠品使用单笔组促的赠送促销品，那么因为数量的原因，额可能不为0或这为null，但确实是没有价格 20171018
            if ((entry.IsGift && (entry.IsPromoGift == null || entry.IsPromoGift == 0)) && (entry.PromotionType == null || entry.PromotionType != 2)) {
                entry.DiscountPrice = 0;
                return;
            }
            //这个是一个绝对的平行关系
            if (entry.MUnitRate == percentThan && containState(NumericState.MDiscountPrice)) {
                entry.DiscountPrice = entry.MDiscountPrice;
                return;
            }

            if (entry.Rate == percentThan || config.Currency.Rate == decimal.One) {
                if (containState(NumericState.NDiscountPrice)) {
                    entry.DiscountPrice = entry.NDiscountPrice;
                    return;
                }
            }

            if (entry.Discount == percentThan && containState(NumericState.Price)) {
                entry.DiscountPrice = entry.Price;
                return;
            }
            if (entry.Tax == 0 && containState(NumericState.TaxPrice)) {
                entry.DiscountPrice = entry.TaxPrice;
                return;
            }

            // Fallback: the standard form of NDiscountTotal, passed through ToTotal and divided by
            // Qty, e.g. 80 / 10 = 8.
            entry.DiscountPrice = getStandardMoney(entry.NDiscountTotal).ToTotal() / entry.Qty;
            if (config.Rounding == false)
                entry.DiscountPrice = entry.DiscountPrice.ToPrice();
        }

        /// <summary>
        /// N折扣额 变 折扣额
        /// </summary>
        /// <param name="entry"></param>
        public void NDiscountTotalToDiscountTotal(IBillCalculatorEntity entry) {
            // Standard-currency form of NDiscountTotal.
            entry.DiscountTotal = getStandardMoney(entry.NDiscountTotal);
            if (config.Rounding == false)
                entry.DiscountTotal = entry.DiscountTotal.ToTotal();
        }

        /// <summary>
        /// N折扣额 变 M折扣单价
        /// 增加数量判断，若数量为0，则折扣单价和折扣含税单价类字段保持不变。
        /// </summary>
        /// <param name="entry"></param>
        public void NDiscountTotalToMDiscountPrice(IBillCalculatorEntity entry) {
            int percentThan = 1;
            // Same scheme as NDiscountTotalToDiscountPrice, but per M unit and gated on MQty.
            if (entry.MQty.IsNullOrZero()) return;
            State |= NumericState.MDiscountPrice;

            //设赠品使用单笔组促的赠送促销品，那么因为数量的原因，额可能不为0或这为null，但确实是没有价格 20171018
            if ((entry.IsGift && (entry.IsPromoGift == null || entry.IsPromoGift == 0)) && (entry.PromotionType == null || entry.PromotionType != 2)) {
                entry.MDiscountPrice = 0;
                return;
            }
            //这个是一个绝对的平行关系
            if (entry.MUnitRate == percentThan && containState(NumericState.DiscountPrice)) {
                entry.MDiscountPrice = entry.DiscountPrice;
                return;
            }

            if (entry.Rate == percentThan || config.Currency.Rate == decimal.One) {
                if (containState(NumericState.NMDiscountPrice)) {
                    entry.MDiscountPrice = entry.NMDiscountPrice;
                    return;
                }
            }

            if (entry.Discount == percentThan && containState(NumericState.MPrice)) {
                entry.MDiscountPrice = entry.MPrice;
                return;
            }
            if (entry.Tax == 0 && containState(NumericState.MTaxPrice)) {
                entry.MDiscountPrice = entry.MTaxPrice;
                return;
            }

            // Fallback: the standard total divided by MQty, e.g. 120 / 5 = 24.
            entry.MDiscountPrice = getStandardMoney(entry.NDiscountTotal).ToTotal() / entry.MQty;
            if (config.Rounding == false)
                entry.MDiscountPrice = entry.MDiscountPrice.ToPrice();
        }

        /// <summary>
        /// N折扣额 变 M数量
        /// </summary>
        /// <param name="entry"></param>
        public void NDiscountTotalToMQty(IBillCalculatorEntity entry) {
            // MQty = NDiscountTotal / NMDiscountPrice, e.g. 160 / 40 = 4. A null or zero price
            // leaves MQty unchanged.
            if (entry.NMDiscountPrice.IsNullOrZero()) {
                return;
            }
            entry.MQty = entry.NDiscountTotal / entry.NMDiscountPrice;
            if (config.Rounding == false)
                entry.MQty = entry.MQty.ToQty();
        }

        /// <summary>
        /// N折扣额 变 N折扣单价
        /// </summary>
        /// <param name="entry"></param>
        public void NDiscountTotalToNDiscountPrice(IBillCalculatorEntity entry) {
            int percentThan = 1;
            // Works in original currency, so the fallback below divides NDiscountTotal by Qty
            // without any conversion.
            if (entry.Qty.IsNullOrZero()) return;
            State |= NumericState.NDiscountPrice;

            //设赠品使用单笔组促的赠送促销品，那么因为数量的原因，额可能不为0或这为null，但确实是没有价格 20171018
            if ((entry.IsGift && (entry.IsPromoGift == null || entry.IsPromoGift == 0)) && (entry.PromotionType == null || entry.PromotionType != 2)) {
                entry.NDiscountPrice = 0;
                return;
            }

            //这个是一个绝对的平行关系
            if (entry.MUnitRate == percentThan && containState(NumericState.NMDiscountPrice)) {
                entry.NDiscountPrice = entry.NMDiscountPrice;
                return;
            }

            if (entry.Rate == percentThan || config.Currency.Rate == decimal.One) {
                if (containState(NumericState.DiscountPrice)) {
                    entry.NDiscountPrice = entry.DiscountPrice;
                    return;
                }
            }

            if (entry.Discount == percentThan && containState(NumericState.NPrice)) {
                entry.NDiscountPrice = entry.NPrice;
                return;
            }
            if (entry.Tax == 0 && containState(NumericState.NTaxPrice)) {
                entry.NDiscountPrice = entry.NTaxPrice;
                return;
            }

            // For example, 80 / 10 = 8.
            entry.NDiscountPrice = entry.NDiscountTotal / entry.Qty;
            if (config.Rounding == false)
                entry.NDiscountPrice = entry.NDiscountPrice.ToPrice();
        }

        /// <summary>
        /// N折扣额 变 NM折扣单价
        /// 增加数量判断，若数量为0，则折扣单价和折扣含税单价类字段保持不变。
        /// </summary>
        /// <param name="entry"></param>
        public void NDiscountTotalToNMDiscountPrice(IBillCalculatorEntity entry) {
            int percentThan = 1;
            // Only a zero MQty returns early. A null MQty goes on, and the fallback then yields
            // null.
            if (entry.MQty == 0) return;
            State |= NumericState.NMDiscountPrice;

            //设赠品使用单笔组促的赠送促销品，那么因为数量的原因，额可能不为0或这为null，但确实是没有价格 20171018
            if ((entry.IsGift && (entry.IsPromoGift == null || entry.IsPromoGift == 0)) && (entry.PromotionType == null || entry.PromotionType != 2)) {
                entry.NMDiscountPrice = 0;
                return;
            }

            //这个是一个绝对的平行关系
            if (entry.Discount == percentThan && containState(NumericState.NMPrice)) {
                entry.NMDiscountPrice = entry.NMPrice;
                return;
            }

            if (entry.Tax == 0 && containState(NumericState.NMTaxPrice)) {
                entry.NMDiscountPrice = entry.NMTaxPrice;
                return;
            }

            if (entry.MUnitRate == percentThan && containState(NumericState.NDiscountPrice)) {
                entry.NMDiscountPrice = entry.NDiscountPrice;
                return;
            }

            if (entry.Rate == percentThan || config.Currency.Rate == decimal.One) {
                if (containState(NumericState.MDiscountPrice)) {
                    entry.NMDiscountPrice = entry.MDiscountPrice;
                    return;
                }
            }

            // For example, 160 / 4 = 40.
            entry.NMDiscountPrice = entry.NDiscountTotal / entry.MQty;
            if (config.Rounding == false)
                entry.NMDiscountPrice = entry.NMDiscountPrice.ToPrice();
        }

        /// <summary>
        /// N折扣额 变 N含税额
        /// </summary>
        /// <param name="entry"></param>
        public void NDiscountTotalToNTaxTotal(IBillCalculatorEntity entry) {
            int taxMoneyNumber = 1;
            int percentThan = 100;
            // With the TaxPrice style and no usable MQty, NTaxTotal comes from MQty × NMTaxPrice
            // and is therefore null or 0. Otherwise NTaxTotal = NDiscountTotal × (1 + Tax / 100),
            // e.g. 200 × 1.13 = 226.
            if (entry.PriceStyle == PriceStyle.TaxPrice && entry.MQty.IsNullOrZero()) {
                MQtyToNTaxTotal(entry);
                return;
            }
            else {
                entry.NTaxTotal = entry.NDiscountTotal * (taxMoneyNumber + entry.Tax / percentThan);
            }
            if (config.Rounding == false)
                entry.NTaxTotal = entry.NTaxTotal.ToTotal();
        }

        /// <summary>
        /// N折扣额 变 N额
        /// 当折扣为0时，不处理金额
        /// </summary>
        /// <param name="entry"></param>
        public void NDiscountTotalToNTotal(IBillCalculatorEntity entry) {
            // NTotal = NDiscountTotal / Discount, e.g. 160 / 0.8 = 200. A null or zero Discount
            // sets NTotal to 0.
            if (entry.Discount.IsNullOrZero()) {
                entry.NTotal = decimal.Zero;
                return;
            }
            entry.NTotal = entry.NDiscountTotal / entry.Discount;
            if (config.Rounding == false)
                entry.NTotal = entry.NTotal.ToTotal();
        }

        /// <summary>
        /// NM折扣单价的改变
        /// </summary>
        /// <param name="entry"></param>
        public void NMDiscountPriceChange(IBillCalculatorEntity entry) {
            // A null NMDiscountPrice clears prices and totals; any other value goes through
            // AllNMDiscontPriceChange.
            InitializeEntry(entry);
            if (entry.NMDiscountPrice == null) {
                ClearPrice(entry);
                ClearTotal(entry);
            }
            else//具体改数量或是总额，跟单据类型，设置有关
            {
                AllNMDiscontPriceChange(entry);
            }
            //不对辅计量做处理，单据自行处理辅计量的价格问题
            SetAssistantUnit(entry);
        }

        /// <summary>
        /// NM折扣单价 变 M折扣单价
        /// </summary>
        /// <param name="entry"></param>
        public void NMDiscountPriceToMDiscountPrice(IBillCalculatorEntity entry) {
            State |= NumericState.MDiscountPrice;
            // Standard-currency form of NMDiscountPrice.
            entry.MDiscountPrice = getStandardMoney(entry.NMDiscountPrice);
            if (config.Rounding == false)
                entry.MDiscountPrice = entry.MDiscountPrice.ToPrice();
        }

        /// <summary>
        /// NM折扣单价 变 N折扣单价
        /// </summary>
        /// <param name="entry"></param>
        public void NMDiscountPriceToNDiscountPrice(IBillCalculatorEntity entry) {
            State |= NumericState.NDiscountPrice;
            // NDiscountPrice = NMDiscountPrice / MUnitRate, e.g. 96 / 12 = 8. A null or zero
            // MUnitRate gives 0.
            if (entry.MUnitRate.IsNullOrZero()) {
                entry.NDiscountPrice = decimal.Zero;
                return;
            }

            entry.NDiscountPrice = entry.NMDiscountPrice / entry.MUnitRate;
            if (config.Rounding == false)
                entry.NDiscountPrice = entry.NDiscountPrice.ToPrice();
        }

        /// <summary>
        /// NM折扣单价 变 N折扣额
        /// </summary>
        /// <param name="entry"></param>
        public void NMDiscountPriceToNDiscountTotal(IBillCalculatorEntity entry) {
            // NDiscountTotal = NMDiscountPrice × MQty, e.g. 40 × 4 = 160.
            entry.NDiscountTotal = entry.NMDiscountPrice * entry.MQty;
            if (config.Rounding == false)
                entry.NDiscountTotal = entry.NDiscountTotal.ToTotal();
        }

        /// <summary>
        /// NM折扣单价 变 NM单价
        /// </summary>
        /// <param name="entry"></param>
        public void NMDiscountPriceToNMPrice(IBillCalculatorEntity entry) {
            State |= NumericState.NMPrice;
            // NMPrice = NMDiscountPrice / Discount, e.g. 40 / 0.8 = 50. A null or zero Discount
            // gives 0.
            if (entry.Discount.IsNullOrZero()) {
                entry.NMPrice = decimal.Zero;
                return;
            }
            entry.NMPrice = entry.NMDiscountPrice / entry.Discount;
            if (config.Rounding == false)
                entry.NMPrice = entry.NMPrice.ToPrice();
        }

        /// <summary>
        /// NM折扣单价 变 NM折扣含税单价
        /// </summary>
        /// <param name="entry"></param>
        public void NMDiscountPriceToNMTaxPrice(IBillCalculatorEntity entry) {
            int taxMoneyNumber = 1;
            int percentThan = 100;
            State |= NumericState.NMTaxPrice;
            // For example, 100 × 1.13 = 113.
            entry.NMTaxPrice = entry.NMDiscountPrice * (taxMoneyNumber + entry.Tax / percentThan);
            if (config.Rounding == false)
                entry.NMTaxPrice = entry.NMTaxPrice.ToPrice();
        }

        /// <summary>
        /// NM单价的改变
        /// </summary>
        /// <param name="entry"></param>
        public void NMPriceChange(IBillCalculatorEntity entry) {
            InitializeEntry(entry);
            if (entry.NMPrice == null) {
                ClearPrice(entry);
                ClearTotal(entry);
            }
            else//具体改数量或是总额，跟单据类型，设置有关
            {
                AllNMPriceChange(entry);
            }

            // Unlike most entry points, this one formats after both the clearing and the
            // recalculating branch.
            if(config.Rounding) {
                FormatPrice(entry);
                FormatTotal(entry);
                FormatQty(entry);
                FormatDiscount(entry);
            }

            SetAssistantUnit(entry);
        }

        /// <summary>
        /// NM单价 变 M单价
        /// </summary>
        /// <param name="entry"></param>
        public void NMPriceToMPrice(IBillCalculatorEntity entry) {
            State |= NumericState.MPrice;
            // Standard-currency form of NMPrice.
            entry.MPrice = getStandardMoney(entry.NMPrice);

            if (config.Rounding == false)
                entry.MPrice = entry.MPrice.ToPrice();
        }

        /// <summary>
        /// NM单价 变 NM折扣单价
        /// </summary>
        /// <param name="entry"></param>
        public void NMPriceToNMDiscountPrice(IBillCalculatorEntity entry) {
            State |= NumericState.NMDiscountPrice;
            // NMDiscountPrice = NMPrice × Discount, e.g. 50 × 0.8 = 40.
            entry.NMDiscountPrice = entry.NMPrice * entry.Discount;
            if (config.Rounding == false)
                entry.NMDiscountPrice = entry.NMDiscountPrice.ToPrice();
        }

        /// <summary>
        /// NM单价 变 N单价
        /// </summary>
        /// <param name="entry"></param>
        public void NMPriceToNPrice(IBillCalculatorEntity entry) {
            State |= NumericState.NPrice;
            // NPrice = NMPrice / MUnitRate. A null or zero MUnitRate gives 0.
            if (entry.MUnitRate.IsNullOrZero()) {
                entry.NPrice = decimal.Zero;
                return;
            }
            entry.NPrice = entry.NMPrice / entry.MUnitRate;
            if (config.Rounding == false)
                entry.NPrice = entry.NPrice.ToPrice();
        }

        /// <summary>
        /// NM单价 变 N额
        /// </summary>
        /// <param name="entry"></param>
        public void NMpriceToNTotal(IBillCalculatorEntity entry) {
            // NTotal = NMPrice × MQty.
            entry.NTotal = entry.NMPrice * entry.MQty;
            if (config.Rounding == false)
                entry.NTotal = entry.NTotal.ToTotal();
        }

        /// <summary>
        /// NM折扣含税单价的改变
        /// </summary>
        /// <param name="entry"></param>
        public void NMTaxPriceChange(IBillCalculatorEntity entry) {
            // A null NMTaxPrice clears prices and totals; any other value goes through
            // AllNMTaxPriceChange.
            InitializeEntry(entry);
            if (entry.NMTaxPrice == null) {
                ClearPrice(entry);
                ClearTotal(entry);
            }
            else//具体改数量或是总额，跟单据类型，设置有关
            {
                AllNMTaxPriceChange(entry);
            }
            //不对辅计量做处理，单据自行处理辅计量的价格问题
            SetAssistantUnit(entry);
        }

        /// <summary>
        /// NM含税单价 变 M含税单价
        /// </summary>
        /// <param name="entry"></param>
        public void NMTaxPriceToMTaxPrice(IBillCalculatorEntity entry) {
            State |= NumericState.MTaxPrice;
            // Standard-currency form of NMTaxPrice.
            entry.MTaxPrice = getStandardMoney(entry.NMTaxPrice);
            if (config.Rounding == false)
                entry.MTaxPrice = entry.MTaxPrice.ToPrice();
        }

        /// <summary>
        /// NM含税单价 变 NM折扣单价
        /// </summary>
        /// <param name="entry"></param>
        public void NMTaxPriceToNMDiscountPrice(IBillCalculatorEntity entry) {
            int taxMoneyNumber = 1;
            int percentThan = 100;

            State |= NumericState.NMDiscountPrice;
            // Removes the tax, e.g. 113 / 1.13 = 100.
            entry.NMDiscountPrice = entry.NMTaxPrice / (taxMoneyNumber + entry.Tax / percentThan);

            if (config.Rounding == false)
                entry.NMDiscountPrice = entry.NMDiscountPrice.ToPrice();
        }

        /// <summary>
        /// NM含税单价 变 N含税单价
        /// </summary>
        /// <param name="entry"></param>
        public void NMTaxPriceToNTaxPrice(IBillCalculatorEntity entry) {
            State |= NumericState.NTaxPrice;
            // NTaxPrice = NMTaxPrice / MUnitRate. A null or zero MUnitRate gives 0.
            if (entry.MUnitRate.IsNullOrZero()) {
                entry.NTaxPrice = decimal.Zero;
                return;
            }
            entry.NTaxPrice = entry.NMTaxPrice / entry.MUnitRate;
            if (config.Rounding == false)
                entry.NTaxPrice = entry.NTaxPrice.ToPrice();
        }

        /// <summary>
        /// N单价的改变
        /// </summary>
        /// <param name="entry"></param>
        public void NPriceChange(IBillCalculatorEntity entry) {
            // A null NPrice clears prices and totals; any other value goes through
            // AllNPriceChange.
            InitializeEntry(entry);
            if (entry.NPrice == null) {
                ClearPrice(entry);
                ClearTotal(entry);
            }
            else//具体改数量或是总额，跟单据类型，设置有关
            {
                AllNPriceChange(entry);
            }

            SetAssistantUnit(entry);
        }

        /// <summary>
        /// N单价 变 N折扣单价
        /// </summary>
        /// <param name="entry"></param>
        public void NPriceToNDiscountPrice(IBillCalculatorEntity entry) {
            State |= NumericState.NDiscountPrice;
            // NDiscountPrice = NPrice × Discount, e.g. 10 × 0.8 = 8.
            entry.NDiscountPrice = entry.NPrice * entry.Discount;
            if (config.Rounding == false)
                entry.NDiscountPrice = entry.NDiscountPrice.ToPrice();
        }

        /// <summary>
        /// N单价 变 N折扣额
        /// </summary>
        /// <param name="entry"></param>
        public void NPriceToNDiscountTotal(IBillCalculatorEntity entry) {
            // Multiplies the undiscounted NPrice by Qty, with no Discount factor.
            entry.NDiscountTotal = entry.NPrice * entry.Qty;
            if (config.Rounding == false)
                entry.NDiscountTotal = entry.NDiscountTotal.ToTotal();
        }

        /// <summary>
        /// N单价 变 NM单价
        /// </summary>
        /// <param name="entry"></param>
        public void NPriceToNMPrice(IBillCalculatorEntity entry) {
            State |= NumericState.NMPrice;
            // A null or zero MUnitRate gives 0. Otherwise NMPrice = NPrice × MUnitRate, e.g. 10 ×
            // 12 = 120.
            if (entry.MUnitRate.IsNullOrZero()) {
                entry.NMPrice = decimal.Zero;
                return;
            }
            entry.NMPrice = entry.NPrice * entry.MUnitRate;
            if (config.Rounding == false)
                entry.NMPrice = entry.NMPrice.ToPrice();
        }

        /// <summary>
        /// N单价 变 单价
        /// </summary>
        /// <param name="entry"></param>
        public void NPriceToPrice(IBillCalculatorEntity entry) {
            State |= NumericState.Price;
            // Standard-currency form of NPrice.
            entry.Price = getStandardMoney(entry.NPrice);
            if (config.Rounding == false)
                entry.Price = entry.Price.ToPrice();
        }

        /// <summary>
        /// N税额
        /// </summary>
        /// <param name="entry"></param>
        public void NTaxMoney(IBillCalculatorEntity entry) {
            // The tax amount is the tax-inclusive total minus the discounted total, e.g. 226 − 200
            // = 26.
            entry.NTaxMoney = entry.NTaxTotal - entry.NDiscountTotal;
            if (config.Rounding == false)
                entry.NTaxMoney = entry.NTaxMoney.ToTotal();
        }

        /// <summary>
        /// N税额的改变
        /// </summary>
        /// <param name="entry"></param>
        public void NTaxMoneyChange(IBillCalculatorEntity entry) {
            InitializeEntry(entry);
            // Only an existing NDiscountTotal is rescaled; without one, prices and totals are
            // cleared.
            if (entry.NDiscountTotal == null) {
                ClearPrice(entry);
                ClearTotal(entry);
            }
            else//具体改数量或是总额，跟单据类型，设置有关
            {
                AllNTaxMoneyChange(entry);
            }
            if(config.Rounding) {
                FormatPrice(entry);
                FormatTotal(entry);
                FormatQty(entry);
                FormatDiscount(entry);
            }
            //不对辅计量做处理，单据自行处理辅计量的价格问题
            SetAssistantUnit(entry);
        }

        /// <summary>
        /// N税额 变 税额
        /// </summary> 
        public void NTaxMoneyToTaxMoney(IBillCalculatorEntity entry) {
            // TaxMoney is NTaxMoney in standard currency, converted by the currency BasisType.
            entry.TaxMoney = getStandardMoney(entry.NTaxMoney);
            if (config.Rounding == false)
                entry.TaxMoney = entry.TaxMoney.ToTotal();
        }

        /// <summary>
        /// N含税单价 变 N折扣单价
        /// </summary>
        /// <param name="entry"></param>
        public void NTaxPriceToNDiscountPrice(IBillCalculatorEntity entry) {
            int taxMoneyNumber = 1;
            int percentThan = 100;
            State |= NumericState.NDiscountPrice;
            // Removes the tax from NTaxPrice, e.g. 9.04 / 1.13 = 8.
            entry.NDiscountPrice = entry.NTaxPrice / (taxMoneyNumber + entry.Tax / percentThan);
            if (config.Rounding == false)
                entry.NDiscountPrice = entry.NDiscountPrice.ToPrice();
        }

        /// <summary>
        /// N含税单价 变 含税单价
        /// </summary>
        /// <param name="entry"></param>
        public void NTaxPriceToTaxPrice(IBillCalculatorEntity entry) {
            State |= NumericState.TaxPrice;
            // Standard-currency form of NTaxPrice.
            entry.TaxPrice = getStandardMoney(entry.NTaxPrice);
            if (config.Rounding == false)
                entry.TaxPrice = entry.TaxPrice.ToPrice();
        }

        /// <summary>
        /// N含税额的改变
        /// </summary>
        /// <param name="entry"></param>
        public void NTaxTotalChange(IBillCalculatorEntity entry) {
            // A null NTaxTotal clears prices and totals; any other value goes through
            // AllNTaxTotalChange.
            InitializeEntry(entry);
            if (entry.NTaxTotal == null) {
                ClearPrice(entry);
                ClearTotal(entry);
            }
            else {
                AllNTaxTotalChange(entry);
            }

            SetAssistantUnit(entry);
        }

        /// <summary>
        /// N含税额 变 M数量
        /// </summary>
        /// <param name="entry"></param>
        public void NTaxTotalToMQty(IBillCalculatorEntity entry) {
            // MQty = NTaxTotal / NMTaxPrice. A null or zero price leaves MQty unchanged.
            if (entry.NMTaxPrice.IsNullOrZero()) {
                return;
            }
            entry.MQty = entry.NTaxTotal / entry.NMTaxPrice;
            if (config.Rounding == false)
                entry.MQty = entry.MQty.ToQty();
        }

        /// <summary>
        /// N含税额 变 N折扣额
        /// </summary>
        /// <param name="entry"></param>
        public void NTaxTotalToNDiscountTotal(IBillCalculatorEntity entry) {
            int taxMoneyNumber = 1;
            int percentThan = 100;
            // For example, 226 / 1.13 = 200.
            entry.NDiscountTotal = entry.NTaxTotal / (taxMoneyNumber + entry.Tax / percentThan);
            if (config.Rounding == false)
                entry.NDiscountTotal = entry.NDiscountTotal.ToTotal();
        }

        /// <summary>
        /// N含税额 变 NM含税单价
        /// </summary>
        /// <param name="entry"></param>
        public void NTaxTotalToNMTaxPrice(IBillCalculatorEntity entry) {
            int percentThan = 1;
            // Without a usable MQty the method returns without setting the flag. A null or zero
            // NTaxTotal takes the price from NMDiscountPrice × (1 + Tax / 100) instead of
            // dividing.
            if (entry.MQty.IsNullOrZero()) {
                return;
            }
            if (entry.NTaxTotal.IsNullOrZero()) {
                NMDiscountPriceToNMTaxPrice(entry);
                return;
            }

            // With the TaxPrice style, the tax price is the input, so it is left untouched and
            // unflagged.
            if (entry.PriceStyle == PriceStyle.TaxPrice) {
                return;
            }
            else {
                State |= NumericState.NMTaxPrice;
                //设赠品使用单笔组促的赠送促销品，那么因为数量的原因，额可能不为0或这为null，但确实是没有价格 20171018
                if ((entry.IsGift && (entry.IsPromoGift == null || entry.IsPromoGift == 0)) && (entry.PromotionType == null || entry.PromotionType != 2)) {
                    entry.NMTaxPrice = 0;
                    return;
                }

                //这个是一个绝对的平行关系
                if (entry.Tax == 0 && containState(NumericState.NMDiscountPrice)) {
                    entry.NMTaxPrice = entry.NMDiscountPrice;
                    return;
                }

                if (entry.MUnitRate == percentThan && containState(NumericState.NTaxPrice)) {
                    entry.NMTaxPrice = entry.NTaxPrice;
                    return;
                }

                if (entry.Rate == percentThan || config.Currency.Rate == decimal.One) {
                    if (containState(NumericState.MTaxPrice)) {
                        entry.NMTaxPrice = entry.MTaxPrice;
                        return;
                    }
                }
            }
            // For example, 226 / 2 = 113.
            entry.NMTaxPrice = entry.NTaxTotal / entry.MQty;

            if (config.Rounding == false)
                entry.NMTaxPrice = entry.NMTaxPrice.ToPrice();
        }

        /// <summary>
        /// N含税额 变 N含税单价
        /// 增加数量判断，若数量为0，则折扣单价和折扣含税单价类字段保持不变。
        /// </summary>
        /// <param name="entry"></param>
        public void NTaxTotalToNTaxPrice(IBillCalculatorEntity entry) {
            int percentThan = 1;
            // A null or zero Qty returns here, except for a gift with a null IsPromoGift, which
            // the empty branch lets through.
            if (entry.Qty.IsNullOrZero()) {
                //设赠品使用单线组促的赠送促销品，那么因为数量的原因，额可能不为0或为null，但确实是有价格，
                //所以这里排除赠品不等于2的情况，即赠品等于2时，不返回calculate。
                if (entry.IsGift && entry.IsPromoGift == null) {
                }
                else
                    return;
            }
            // A null or zero NTaxTotal takes the price from NDiscountPrice and the tax instead.
            if (entry.NTaxTotal.IsNullOrZero()) {
                NDiscountPriceToNTaxPrice(entry);
                return;
            }

            State |= NumericState.NTaxPrice;

            //设赠品使用单笔组促的赠送促销品，那么因为数量的原因，额可能不为0或这为null，但确实是没有价格 20171018
            if ((entry.IsGift && (entry.IsPromoGift == null || entry.IsPromoGift == 0)) && (entry.PromotionType == null || entry.PromotionType != 2)) {
                entry.NTaxPrice = 0;
                return;
            }

            //这个是一个绝对的平行关系
            if (entry.Tax == 0 && containState(NumericState.NDiscountPrice)) {
                entry.NTaxPrice = entry.NDiscountPrice;
                return;
            }

            if (entry.MUnitRate == percentThan && containState(NumericState.NMTaxPrice)) {
                entry.NTaxPrice = entry.NMTaxPrice;
                return;
            }

            if (entry.Rate == percentThan || config.Currency.Rate == decimal.One) {
                if (containState(NumericState.TaxPrice)) {
                    entry.NTaxPrice = entry.TaxPrice;
                    return;
                }
            }

            // Everything is in original currency, so there is no conversion before dividing by
            // Qty.
            entry.NTaxPrice = entry.NTaxTotal / entry.Qty;
            if (config.Rounding == false)
                entry.NTaxPrice = entry.NTaxPrice.ToPrice();
        }

        /// <summary>
        /// N含税额 变 含税额
        /// </summary>
        /// <param name="entry"></param>
        public void NTaxTotalToTaxTotal(IBillCalculatorEntity entry) {
            // Standard-currency form of NTaxTotal.
            entry.TaxTotal = getStandardMoney(entry.NTaxTotal);
            if (config.Rounding == false)
                entry.TaxTotal = entry.TaxTotal.ToTotal();
        }

        /// <summary>
        /// N额的改变
        /// </summary>
        /// <param name="entry"></param>
        public void NTotalChange(IBillCalculatorEntity entry) {
            // A null NTotal clears prices and totals; any other value goes through
            // AllNTotalChange.
            InitializeEntry(entry);
            if (entry.NTotal == null) {
                ClearPrice(entry);
                ClearTotal(entry);
            }
            else//具体改数量或是总额，跟单据类型，设置有关
            {
                AllNTotalChange(entry);
            }

            SetAssistantUnit(entry);
        }

        /// <summary>
        /// N额 变 M单价
        /// </summary>
        /// <param name="entry"></param>
        public void NTotalToMPrice(IBillCalculatorEntity entry) {
            int percentThan = 1;
            // Same gift exception for a null or zero MQty as in NTaxTotalToNTaxPrice.
            if (entry.MQty.IsNullOrZero()) {
                //设赠品使用单线组促的赠送促销品，那么因为数量的原因，额可能不为0或为null，但确实是有价格，
                //所以这里排除赠品不等于2的情况，即赠品等于2时，不返回calculate。
                if (entry.IsGift && entry.IsPromoGift == null) {
                }
                else
                    return;
            }
            State |= NumericState.MPrice;

            //设赠品使用单笔组促的赠送促销品，那么因为数量的原因，额可能不为0或这为null，但确实是没有价格 20171018
            if ((entry.IsGift && (entry.IsPromoGift == null || entry.IsPromoGift == 0)) && (entry.PromotionType == null || entry.PromotionType != 2)) {
                entry.MPrice = 0;
                return;
            }

            //这个左边是一个绝对的平行关系
            if (entry.MUnitRate == percentThan && containState(NumericState.Price)) {
                entry.MPrice = entry.Price;
                return;
            }

            if (entry.Discount == percentThan && containState(NumericState.MDiscountPrice)) {
                entry.MPrice = entry.MDiscountPrice;
                return;
            }

            if (entry.Rate == percentThan || config.Currency.Rate == decimal.One) {
                if (containState(NumericState.NMPrice)) {
                    entry.MPrice = entry.NMPrice;
                    return;
                }
            }

            // Fallback: the standard form of NTotal, passed through ToTotal and divided by MQty,
            // e.g. 120 / 5 = 24.
            entry.MPrice = getStandardMoney(entry.NTotal).ToTotal() / entry.MQty;
            if (config.Rounding == false)
                entry.MPrice = entry.MPrice.ToPrice();
        }

        /// <summary>
        /// N额 变 M数量
        /// </summary>
        /// <param name="entry"></param>
        public void NTotalToMQty(IBillCalculatorEntity entry) {
            // MQty = NTotal / NMPrice, e.g. 200 / 50 = 4. A null or zero price leaves MQty
            // unchanged.
            if (entry.NMPrice.IsNullOrZero()) {
                return;
            }
            entry.MQty = entry.NTotal / entry.NMPrice;
            if (config.Rounding == false)
                entry.MQty = entry.MQty.ToQty();
        }

        /// <summary>
        /// N额 变 N折扣额
        /// </summary>
        /// <param name="entry"></param>
        public void NTotalToNDiscountTotal(IBillCalculatorEntity entry) {
            // For example, 200 × 0.8 = 160.
            entry.NDiscountTotal = entry.NTotal * entry.Discount;
            if (config.Rounding == false)
                entry.NDiscountTotal = entry.NDiscountTotal.ToTotal();
        }

        /// <summary>
        /// N额 变 NM单价
        /// </summary>
        /// <param name="entry"></param>
        public void NTotalToNMPrice(IBillCalculatorEntity entry) {
            int percentThan = 1;
            if (entry.MQty.IsNullOrZero()) {
                //设赠品使用单线组促的赠送促销品，那么因为数量的原因，额可能不为0或为null，但确实是有价格，
                //所以这里排除赠品不等于2的情况，即赠品等于2时，不返回calculate。
                if (entry.IsGift && entry.IsPromoGift == null) {
                }
                else
                    return;
            }
            State |= NumericState.NMPrice;

            //设赠品使用单笔组促的赠送促销品，那么因为数量的原因，额可能不为0或这为null，但确实是没有价格 20171018
            if ((entry.IsGift && (entry.IsPromoGift == null || entry.IsPromoGift == 0)) && (entry.PromotionType == null || entry.PromotionType != 2)) {
                entry.NMPrice = 0;
                return;
            }

            // With no quantity or no total, the whole NTotal becomes the price. For example, a
            // gift line with IsPromoGift null, PromotionType 2, NTotal 50 and MQty 0 gets NMPrice
            // 50; NTotal 0 gives 0.
            if (entry.MQty.IsNullOrZero() || entry.NTotal.IsNullOrZero()) {
                //设赠品使用单线组促的赠送促销品，那么因为数量的原因，额可能不为0或为null，但确实是有价格，
                //所以这里排除赠品不等于2的情况，即赠品等于2时。
                entry.NMPrice = entry.NTotal;
                return;
            }

            //这个左边是一个绝对的平行关系
            if (entry.MUnitRate == percentThan && containState(NumericState.NPrice)) {
                entry.NMPrice = entry.NPrice;
                return;
            }

            if (entry.Discount == percentThan && containState(NumericState.NMDiscountPrice)) {
                entry.NMPrice = entry.NMDiscountPrice;
                return;
            }

            if (entry.Rate == percentThan || config.Currency.Rate == decimal.One) {
                if (containState(NumericState.MPrice)) {
                    entry.NMPrice = entry.MPrice;
                    return;
                }
            }
            // For example, 200 / 4 = 50.
            entry.NMPrice = entry.NTotal / entry.MQty;
            if (config.Rounding == false)
                entry.NMPrice = entry.NMPrice.ToPrice();
        }

        /// <summary>
        /// N额 变 N单价
        /// </summary>
        /// <param name="entry"></param>
        public void NTotalToNPrice(IBillCalculatorEntity entry) {
            int percentThan = 1;
            if (entry.Qty.IsNullOrZero()) {
                //设赠品使用单线组促的赠送促销品，那么因为数量的原因，额可能不为0或为null，但确实是有价格，
                //所以这里排除赠品不等于2的情况，即赠品等于2时，不返回calculate。
                if (entry.IsGift && entry.IsPromoGift == null) {
                }
                else
                    return;
            }
            State |= NumericState.NPrice;

            //设赠品使用单笔组促的赠送促销品，那么因为数量的原因，额可能不为0或这为null，但确实是没有价格 20171018
            if ((entry.IsGift && (entry.IsPromoGift == null || entry.IsPromoGift == 0)) && (entry.PromotionType == null || entry.PromotionType != 2)) {
                entry.NPrice = 0;
                return;
            }

            //这个左边是一个绝对的平行关系
            if (entry.MUnitRate == percentThan && containState(NumericState.NMPrice)) {
                entry.NPrice = entry.NMPrice;
                return;
            }
            //这个左边是一个绝对的平行关系
            if (entry.Rate == percentThan || config.Currency.Rate == decimal.One) {
                if (containState(NumericState.Price)) {
                    entry.NPrice = entry.Price;
                    return;
                }
            }
            //这个左边是一个绝对的平行关系
            if (entry.Discount == percentThan && containState(NumericState.NDiscountPrice)) {
                entry.NPrice = entry.NDiscountPrice;
                return;
            }

            // For example, 100 / 10 = 10.
            entry.NPrice = entry.NTotal / entry.Qty;
            if (config.Rounding == false)
                entry.NPrice = entry.NPrice.ToPrice();
        }

        /// <summary>
        /// N额 变 单价
        /// </summary>
        /// <param name="entry"></param>
        public void NTotalToPrice(IBillCalculatorEntity entry) {
            int percentThan = 1;
            // Only a zero Qty is tested here. A null Qty goes on, and the fallback divides by 1,
            // so NTotal 30 with no Qty gives Price 30 at Rate 1.
            if (entry.Qty == 0) {
                //设赠品使用单线组促的赠送促销品，那么因为数量的原因，额可能不为0或为null，但确实是有价格，
                //所以这里排除赠品不等于2的情况，即赠品等于2时，不返回calculate。
                if (entry.IsGift && entry.IsPromoGift == null) {
                }
                else
                    return;
            }
            State |= NumericState.Price;

            //设赠品使用单笔组促的赠送促销品，那么因为数量的原因，额可能不为0或这为null，但确实是没有价格 20171018
            if ((entry.IsGift && (entry.IsPromoGift == null || entry.IsPromoGift == 0)) && (entry.PromotionType == null || entry.PromotionType != 2)) {
                entry.Price = 0;
                return;
            }

            //这个左边是一个绝对的平行关系
            if (entry.Rate == percentThan || config.Currency.Rate == decimal.One) {
                if (containState(NumericState.NPrice)) {
                    entry.Price = entry.NPrice;
                    return;
                }
            }

            //这个左边是一个绝对的平行关系
            if (entry.MUnitRate == percentThan && containState(NumericState.MPrice)) {
                entry.Price = entry.MPrice;
                return;
            }

            //这个左边是一个绝对的平行关系
            if (entry.Discount == percentThan && containState(NumericState.DiscountPrice)) {
                entry.Price = entry.DiscountPrice;
                return;
            }

            entry.Price = getStandardMoney(entry.NTotal).ToTotal() / (entry.Qty ?? percentThan);
            if (config.Rounding == false)
                entry.Price = entry.Price.ToPrice();
        }

        /// <summary>
        /// N额 变 数量
        /// </summary>
        /// <param name="entry"></param>
        public void NTotalToQty(IBillCalculatorEntity entry) {
            // Qty = NTotal / NPrice. A null or zero price leaves Qty unchanged.
            if (entry.NPrice.IsNullOrZero()) {
                return;
            }
            entry.Qty = entry.NTotal / entry.NPrice;
            if (config.Rounding == false)
                entry.Qty = entry.Qty.ToQty();
        }

        /// <summary>
        /// N额 变 额
        /// </summary>
        /// <param name="entry"></param>
        public void NTotalToTotal(IBillCalculatorEntity entry) {
            // Standard-currency form of NTotal.
            entry.Total = getStandardMoney(entry.NTotal);
            if (config.Rounding == false)
                entry.Total = entry.Total.ToTotal();
        }

        /// <summary>
        /// 单价的改变
        /// </summary>
        /// <param name="entry"></param>
        public void PriceChange(IBillCalculatorEntity entry) {
            // A null Price clears prices and totals; any other value goes through AllPriceChange.
            InitializeEntry(entry);
            if (entry.Price == null) {
                ClearPrice(entry);
                ClearTotal(entry);
            }
            else//具体改数量或是总额，跟单据类型，设置有关
            {
                AllPriceChange(entry);
            }

            SetAssistantUnit(entry);
        }

        /// <summary>
        /// 单价 变 折扣单价
        /// </summary>
        /// <param name="entry"></param>
        public void PriceToDiscountPrice(IBillCalculatorEntity entry) {
            State |= NumericState.DiscountPrice;
            // DiscountPrice = Price × Discount, e.g. 10 × 0.8 = 8.
            entry.DiscountPrice = entry.Price * entry.Discount;
            if (config.Rounding == false)
                entry.DiscountPrice = entry.DiscountPrice.ToPrice();
        }

        /// <summary>
        /// 单价 变 M单价
        /// </summary>
        /// <param name="entry"></param>
        public void PriceToMPrice(IBillCalculatorEntity entry) {
            State |= NumericState.MPrice;
            // MPrice = Price × MUnitRate, e.g. 2 × 12 = 24.
            entry.MPrice = entry.Price * entry.MUnitRate;
            if (config.Rounding == false)
                entry.MPrice = entry.MPrice.ToPrice();

        }

        /// <summary>
        /// 单价 变 N单价
        /// </summary>
        /// <param name="entry"></param>
        public void PriceToNPrice(IBillCalculatorEntity entry) {
            State |= NumericState.NPrice;
            // Original-currency form of Price.
            entry.NPrice = getOriginalMoney(entry.Price);
            if (config.Rounding == false)
                entry.NPrice = entry.NPrice.ToPrice();
        }

        /// <summary>
        /// 单价 变 额
        /// </summary>
        /// <param name="entry"></param>
        public void PriceToTotal(IBillCalculatorEntity entry) {
            // Total = Price × Qty; the result is null if either is null.
            entry.Total = entry.Price * entry.Qty;
            if (config.Rounding == false)
                entry.Total = entry.Total.ToTotal();
        }

        /// <summary>
        /// 数量的改变
        /// </summary>
        /// <param name="entry"></param>
        public void QtyChange(IBillCalculatorEntity entry) {
            // Only a null Qty clears. A zero Qty passes IsNullOrZero but fails the second test, so
            // zero is recalculated like any other quantity.
            if (entry.Qty.IsNullOrZero() && entry.Qty != decimal.Zero) {
                ClearQty(entry);
                ClearTotal(entry);
            }
            else {
                // State is set to Qty before InitializeEntry, so the sync there does not replace
                // the edited Qty with one built from the old MQty.
                State = NumericState.Qty;
                InitializeEntry(entry);
                QtyToMQty(entry);
                QtyToFloatQty(entry);
                AllqtyChange(entry);
            }

            // Formatting runs in both branches.
            if (config.Rounding) {
                FormatPrice(entry);
                FormatTotal(entry);
                FormatQty(entry);
                FormatDiscount(entry);
            }

            SetAssistantUnit(entry);
        }

        /// <summary>
        /// 数量 变 辅数量
        /// </summary>
        /// <param name="entry"></param>
        public void QtyToFloatQty(IBillCalculatorEntity entry) {
            // Without a float unit (FloatUID null or not positive), both FloatUnitRate and
            // FloatQty become null. A null or zero rate makes both 0. Otherwise FloatQty = Qty /
            // FloatUnitRate, e.g. 36 / 12 = 3.
            if (entry.FloatUID == null || entry.FloatUID <= decimal.Zero) {
                entry.FloatUnitRate = entry.FloatQty = null;
                return;
            }

            if (entry.FloatUnitRate.IsNullOrZero()) {
                entry.FloatUnitRate = entry.FloatQty = decimal.Zero;
            }
            else {
                entry.FloatQty = entry.Qty / entry.FloatUnitRate;
                if (config.Rounding == false)
                    entry.FloatQty = entry.FloatQty.ToQty();
            }
        }

        /// <summary>
        /// 数量 变 M数量
        /// </summary>
        /// <param name="entry"></param>
        public void QtyToMQty(IBillCalculatorEntity entry) {
            // A null Qty makes both quantities null, while zero passes through and gives MQty 0.
            // Otherwise MQty = Qty / MUnitRate, e.g. 36 / 12 = 3.
            if (entry.Qty.IsNullOrZero() && entry.Qty != decimal.Zero) {
                entry.Qty = null;
                entry.MQty = null;
            }
            else {
                entry.MQty = entry.Qty / entry.MUnitRate;
                if (config.Rounding == false)
                    entry.MQty = entry.MQty.ToQty();
            }
        }


        /// <summary>
        /// 数量 变 N额
        /// </summary>
        /// <param name="entry"></param>
        public void QtyToNTotal(IBillCalculatorEntity entry) {
            // NTotal = Qty × NPrice, e.g. 10 × 10 = 100.
            entry.NTotal = entry.Qty * entry.NPrice;
            if (config.Rounding == false)
                entry.NTotal = entry.NTotal.ToTotal();
        }

        public void SetAssistantUnit(IBillCalculatorEntity entry) {
        }

        /// <summary>
        /// Recomputes the tax-dependent values after Tax changes; the discounted totals and prices
        /// are kept.
        /// </summary>
        public void TaxChange(IBillCalculatorEntity entry) {
            State = NumericState.None;
            InitializeEntry(entry);
            // For example, NDiscountTotal 200 at Tax 13 gives NTaxTotal 226 and NTaxMoney 26.
            // Without a discounted total, only the tax prices are refreshed.
            if (entry.NDiscountTotal != null) {
                NDiscountTotalToNTaxTotal(entry);
                NTaxTotalToTaxTotal(entry);
                NTaxMoney(entry);
                TaxMoney(entry);
            }
            // With State None, all four tax prices are recomputed.
            CalculateAllTaxPrice(entry);
           
            if(config.Rounding) {
                FormatPrice(entry);
                FormatTotal(entry);
                FormatQty(entry);
                FormatDiscount(entry);
            }

            SetAssistantUnit(entry);
        }

        /// <summary>
        /// 税额
        /// </summary>
        /// <param name="entry"></param>
        public void TaxMoney(IBillCalculatorEntity entry) {
            // Standard-currency counterpart of NTaxMoney: TaxTotal − DiscountTotal.
            entry.TaxMoney = entry.TaxTotal - entry.DiscountTotal;
            if (config.Rounding == false)
                entry.TaxMoney = entry.TaxMoney.ToTotal();
        }

        /// <summary>
        /// 含税单价的改变
        /// </summary>
        /// <param name="entry"></param>
        public void TaxPriceChange(IBillCalculatorEntity entry) {
            // Handles an edited standard tax-inclusive price without calling InitializeEntry, so
            // Discount, Tax, MUnitRate and Rate are used as the entry holds them.
            State = NumericState.TaxPrice;

            // The tax is removed first: TaxPrice 11.3 at Tax 13 gives DiscountPrice 10, and with
            // Qty 5, DiscountTotal 50.
            TaxPriceToNTaxPrice(entry);
            TaxPriceToDiscountPrice(entry);

            NTaxPriceToNDiscountPrice(entry);
            DiscountPriceToDiscountTotal(entry);
            DiscountPriceToMDiscountPrice(entry);
            DiscountPriceToPrice(entry);
            NDiscountPriceToNMDiscountPrice(entry);
            NDiscountPriceToNPrice(entry);
            // MQty is recomputed from the DiscountTotal and MDiscountPrice set just above, and the
            // remaining totals follow.
            DiscountTotalToMQty(entry);
            DiscountTotalToNDiscountTotal(entry);
            DiscountTotalToTaxTotal(entry);
            DiscountTotalToTotal(entry);
            NMDiscountPriceToNMPrice(entry);
            NDiscountTotalToNTotal(entry);

            if (config.Rounding) {
                FormatPrice(entry);
                FormatTotal(entry);
                FormatQty(entry);
                FormatDiscount(entry);
            }
        }

        /// <summary>
        /// 含税单价 变 折扣单价
        /// </summary>
        /// <param name="entry"></param>
        public void TaxPriceToDiscountPrice(IBillCalculatorEntity entry) {
            int taxMoneyNumber = 1;
            int percentThan = 100;

            State |= NumericState.DiscountPrice;
            // For example, 11.3 / 1.13 = 10.
            entry.DiscountPrice = entry.TaxPrice / (taxMoneyNumber + entry.Tax / percentThan);
            if (config.Rounding == false)
                entry.DiscountPrice = entry.DiscountPrice.ToPrice();
        }

        /// <summary>
        /// 含税单价 变 N含税单价
        /// </summary>
        /// <param name="entry"></param>
        public void TaxPriceToNTaxPrice(IBillCalculatorEntity entry) {
            State |= NumericState.NTaxPrice;
            // Original-currency form of TaxPrice.
            entry.NTaxPrice = getOriginalMoney(entry.TaxPrice);
            if (config.Rounding == false)
                entry.NTaxPrice = entry.NTaxPrice.ToPrice();
        }

        /// <summary>
        /// 含税额的改变
        /// </summary>
        /// <param name="entry"></param>
        public void TaxTotalChange(IBillCalculatorEntity entry) {
            // Converts the standard tax-inclusive total to original currency and reuses
            // AllNTaxTotalChange. InitializeEntry is not called here, so Tax and Discount are used
            // as they stand.
            TaxTotalToNTaxTotal(entry);
            AllNTaxTotalChange(entry);
        }

        /// <summary>
        /// 含税额 变 M含税单价
        /// </summary>
        /// <param name="entry"></param>
        public void TaxTotalToMTaxPrice(IBillCalculatorEntity entry) {
            int percentThan = 1;
            // Same gift exception for a null or zero MQty. A null or zero TaxTotal falls back to
            // the standard form of NMTaxPrice.
            if (entry.MQty.IsNullOrZero()) {
                //设赠品使用单线组促的赠送促销品，那么因为数量的原因，额可能不为0或为null，但确实是有价格，
                //所以这里排除赠品不等于2的情况，即赠品等于2时，不返回calculate。
                if (entry.IsGift && entry.IsPromoGift == null) {
                }
                else
                    return;
            }

            if (entry.TaxTotal.IsNullOrZero()) {
                NMTaxPriceToMTaxPrice(entry);
                return;
            }
            State |= NumericState.MTaxPrice;

            //设赠品使用单笔组促的赠送促销品，那么因为数量的原因，额可能不为0或这为null，但确实是没有价格 20171018
            if ((entry.IsGift && (entry.IsPromoGift == null || entry.IsPromoGift == 0)) && (entry.PromotionType == null || entry.PromotionType != 2)) {
                entry.MTaxPrice = 0;
                return;
            }

            //这个左边是一个绝对的平行关系
            if (entry.Tax == 0 && containState(NumericState.MDiscountPrice)) {
                entry.MTaxPrice = entry.MDiscountPrice;
                return;
            }

            //这个左边是一个绝对的平行关系
            if (entry.MUnitRate == percentThan && containState(NumericState.TaxPrice)) {
                entry.MTaxPrice = entry.TaxPrice;
                return;
            }

            //这个左边是一个绝对的平行关系

            if (entry.Rate == percentThan || config.Currency.Rate == decimal.One) {
                if (containState(NumericState.NMTaxPrice)) {
                    entry.MTaxPrice = entry.NMTaxPrice;
                    return;
                }
            }

            // TaxTotal is already in standard currency, so it is divided by MQty without
            // conversion.
            entry.MTaxPrice = entry.TaxTotal / entry.MQty;
            if (config.Rounding == false)
                entry.MTaxPrice = entry.MTaxPrice.ToPrice();
        }

        /// <summary>
        /// 含税额 变 N含税额
        /// </summary>
        /// <param name="entry"></param>
        public void TaxTotalToNTaxTotal(IBillCalculatorEntity entry) {
            // Original-currency form of TaxTotal.
            entry.NTaxTotal = getOriginalMoney(entry.TaxTotal);
            if (config.Rounding == false)
                entry.NTaxTotal = entry.NTaxTotal.ToTotal();
        }

        /// <summary>
        /// 当含税额 变 含税单价
        /// </summary>
        /// <param name="entry"></param>
        public void TaxTotalToTaxPrice(IBillCalculatorEntity entry) {
            int percentThan = 1;
            // Same structure as TaxTotalToMTaxPrice, but per base unit, dividing by Qty.
            if (entry.Qty.IsNullOrZero()) {
                //设赠品使用单线组促的赠送促销品，那么因为数量的原因，额可能不为0或为null，但确实是有价格，
                //所以这里排除赠品不等于2的情况，即赠品等于2时，不返回calculate。
                if (entry.IsGift && entry.IsPromoGift == null) {
                }
                else
                    return;
            }

            if (entry.TaxTotal.IsNullOrZero()) {
                NTaxPriceToTaxPrice(entry);
                return;
            }
            State |= NumericState.TaxPrice;

            //设赠品使用单笔组促的赠送促销品，那么因为数量的原因，额可能不为0或这为null，但确实是没有价格 20171018
            if ((entry.IsGift && (entry.IsPromoGift == null || entry.IsPromoGift == 0)) && (entry.PromotionType == null || entry.PromotionType != 2)) {
                entry.TaxPrice = 0;
                return;
            }

            //这个左边是一个绝对的平行关系
            if (entry.Tax == 0 && containState(NumericState.DiscountPrice)) {
                entry.TaxPrice = entry.DiscountPrice;
                return;
            }

            //这个左边是一个绝对的平行关系
            if (entry.MUnitRate == percentThan && containState(NumericState.MTaxPrice)) {
                entry.TaxPrice = entry.MTaxPrice;
                return;
            }

            //这个左边是一个绝对的平行关系

            if (entry.Rate == percentThan || config.Currency.Rate == decimal.One) {
                if (containState(NumericState.NTaxPrice)) {
                    entry.TaxPrice = entry.NTaxPrice;
                    return;
                }
            }
            //这个是退而求其次的方法

            entry.TaxPrice = entry.TaxTotal / entry.Qty;
            if (config.Rounding == false)
                entry.TaxPrice = entry.TaxPrice.ToPrice();
        }

        /// <summary>
        /// 额的改变
        /// </summary>
        /// <param name="entry"></param>
        public void TotalChange(IBillCalculatorEntity entry) {
            // Spreads a new standard Total. TotalChange does not assign State, so AllTotalToPrice
            // below skips whatever price bits the previous call left set.
            InitializeEntry(entry);
            if (entry.Total == null) {
                ClearPrice(entry);
                ClearTotal(entry);
            }
            else {
                // Total × Discount, e.g. 100 × 0.8 = 80, followed by the tax and then the
                // original-currency totals.
                TotalToDiscountTotal(entry);
                DiscountTotalToTaxTotal(entry);
                TotalToNTotal(entry);
                DiscountTotalToNDiscountTotal(entry);
                TaxTotalToNTaxTotal(entry);
                NTaxMoney(entry);
                TaxMoney(entry);

                // Without MQty but with NMPrice, TotalToMQty divides by the standard MPrice and
                // leaves MQty alone when that price is null or zero.
                if (entry.MQty != null) {
                    AllTotalToPrice(entry);
                }
                else if (entry.NMPrice != null) {
                    TotalToMQty(entry);
                    MQtyToQty(entry);
                    QtyToFloatQty(entry);
                }
            }

            if (config.Rounding) {
                FormatPrice(entry);
                FormatTotal(entry);
                FormatQty(entry);
                FormatDiscount(entry);
            }

            SetAssistantUnit(entry);
        }

        /// <summary>
        /// 额 变 折扣额
        /// </summary>
        /// <param name="entry"></param>
        public void TotalToDiscountTotal(IBillCalculatorEntity entry) {
            // For example, 100 × 0.8 = 80.
            entry.DiscountTotal = entry.Total * entry.Discount;
            if (config.Rounding == false)
                entry.DiscountTotal = entry.DiscountTotal.ToTotal();
        }

        /// <summary>
        /// 额 变 M数量
        /// </summary>
        /// <param name="entry"></param>
        public void TotalToMQty(IBillCalculatorEntity entry) {
            // MQty = Total / MPrice. With Rounding off, a null result is stored as 0.
            if (entry.MPrice.IsNullOrZero()) {
                return;
            }
            entry.MQty = entry.Total / entry.MPrice;
            if (config.Rounding == false)
                entry.MQty = (entry.MQty ?? decimal.Zero).ToQty();
        }

        /// <summary>
        /// 额 变 N额
        /// </summary>
        /// <param name="entry"></param>
        public void TotalToNTotal(IBillCalculatorEntity entry) {
            // Original-currency form of Total.
            entry.NTotal = getOriginalMoney(entry.Total);
            if (config.Rounding == false)
                entry.NTotal = entry.NTotal.ToTotal();
        }

        /// <summary>
        /// 当额 变 数量
        /// </summary>
        /// <param name="entry"></param>
        public void TotalToQty(IBillCalculatorEntity entry) {
            // Qty = Total / Price. A null or zero price leaves Qty unchanged.
            if (entry.Price.IsNullOrZero()) {
                return;
            }
            entry.Qty = entry.Total / entry.Price;
            if (config.Rounding == false)
                entry.Qty = entry.Qty.ToQty();
        }
    }
}

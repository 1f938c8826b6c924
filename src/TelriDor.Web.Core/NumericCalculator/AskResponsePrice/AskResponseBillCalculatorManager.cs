namespace TelriDor.Web.Core.NumericCalculator.AskResponsePrice
{
    using Galbenia.Dependency;

    public partial class AskResponseBillCalculatorManager : IAskResponseBillCalculatorManager, ITransientDependency
    {
        /// <summary>
        /// 业务配置类，该类必须存在，且在计算前进行赋值。
        /// </summary>
        protected readonly IBillCalculatorConfig config;

        /// <summary>
        /// 获取或设置状态参数。
        /// </summary>
        public NumericState State { get; set; }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="config">业务配置接口</param>
        public AskResponseBillCalculatorManager(IBillCalculatorConfig config)
        {
            // Stored as given; every method reads config without a null check, so Rounding,
            // Currency, Discount, Tax and the buy/sale rules must be reachable before any
            // calculation runs.
            this.config = config;
        }

        /// <summary>
        /// 成交价格式改变重新计算单据 折后单价,折后原币单价,折后本位币含税单价,折后本位币单价,含税单价,无税价,
        /// 本位币含税单价,本位币单价，明细的折后金额.
        /// </summary>
        /// <param name="entry"></param>
        public void AllDiscountPriceChange(IBillCalculatorEntity entry)
        {
            // The edited field is marked first so that AllTotalToPrice does not recompute it from
            // the totals.
            State = NumericState.DiscountPrice;
            // Only the base quantity gates this block; the total is DiscountPrice * Qty, so a null
            // DiscountPrice still leaves DiscountTotal null through lifted arithmetic.
            if (entry.Qty.HasValue)
            {
                // DiscountTotal = DiscountPrice * Qty, for example 9 * 10 = 90, formatted with
                // ToTotal when per-step rounding is in effect.
                this.DiscountPriceToDiscountTotal(entry);

                // With PriceStyle 0, which InitializeEntry sets, TaxTotal = DiscountTotal * (1 +
                // Tax/100), for example 90 * 1.13 = 101.7.
                this.DiscountTotalToTaxTotal(entry);

                // This branch decides which side gives way to the new discounted price: an
                // existing pre-discount total keeps its value and the discount moves, otherwise
                // the discount stays and the total moves.
                if (entry.Total != null)
                {
                    // Discount becomes the ratio of discounted to pre-discount home total.
                    // Example: 90 / 100 gives 0.9.
                    entry.Discount = entry.DiscountTotal / entry.Total;
                    // Formatted at once only when config.Rounding is off; with Rounding on,
                    // FormatDiscount handles it at the end of the method.
                    if (!this.config.Rounding)
                    {
                        entry.Discount = entry.Discount.ToDiscount();
                    }

                    // When Total already exists it is kept, so the pre-discount prices behind it
                    // are marked as fixed and are not re-derived.
                    this.State |= NumericState.NMPrice;
                    this.State |= NumericState.MPrice;
                    this.State |= NumericState.NPrice;
                    this.State |= NumericState.Price;
                }
                else
                {
                    // When there is no pre-discount total, it is rebuilt by dividing by the
                    // current Discount.
                    this.DiscountTotalToTotal(entry);

                    // NTotal is converted from the Total just rebuilt, through getOriginalMoney,
                    // so the foreign pre-discount total follows the home one.
                    this.TotalToNTotal(entry);
                }


                // The foreign discounted total is converted from the home total set at the start,
                // so both agree at the current rate.
                this.DiscountTotalToNDiscountTotal(entry);

                // NTaxTotal is converted from the home TaxTotal, not recomputed from
                // NDiscountTotal, so the foreign tax total follows the home one exactly.
                this.TaxTotalToNTaxTotal(entry);

                // TaxMoney = TaxTotal - DiscountTotal, for example 101.7 - 90 = 11.7, with the Max
                // and Min amounts computed the same way from their range totals.
                this.TaxMoney(entry);

                // NTaxMoney is the difference of the two foreign totals converted just above, so
                // it must come after both conversions.
                this.NTaxMoney(entry);
            }

            // After the branch above, DiscountTotal is set whenever Qty was present, so the prices
            // come from the totals. Without Qty, the quantity is first solved from the total.
            if (entry.DiscountTotal != null)
            {
                // 如果数量为空则根据总金额进行计算
                if (!entry.Qty.HasValue)
                {
                    // MQty = DiscountTotal / MDiscountPrice; when MDiscountPrice is null or zero
                    // the method returns and MQty stays empty.
                    this.DiscountTotalToMQty(entry);

                    // Qty = MQty * MUnitRate; if MQty is still null, MQtyToQty clears Qty as well.
                    this.MQtyToQty(entry);

                    // FloatQty = Qty / FloatUnitRate when a float unit is set; without one both
                    // the float quantity and its rate are cleared.
                    this.QtyToFloatQty(entry);
                }

                // Derives every price whose State bit is clear from the totals; only the
                // goods-cost path inside AllTotalToPrice ignores the bits and spreads Price
                // instead.
                this.AllTotalToPrice(entry);
                // Returns early so the price-to-price conversions below do not overwrite prices
                // derived from the totals.
                return;
            }
            else if (entry.Price != null)
            {
                // With no total to work from, Discount is recalculated from the two unit prices.
                entry.Discount = entry.DiscountPrice / entry.Price;
                // Same per-step formatting rule as for the total-based discount above.
                if (!this.config.Rounding)
                {
                    entry.Discount = entry.Discount.ToDiscount();
                }
            }
            else
            {
                // When neither a total nor a list price exists, the list prices are derived back
                // from the discounted prices through the current Discount.
                this.NMDiscountPriceToNMPrice(entry);

                // NPrice = NDiscountPrice / Discount, for example 9 / 0.9 = 10; a null or zero
                // Discount sets NPrice to 0.
                this.NDiscountPriceToNPrice(entry);

                // The home order-unit list price is converted from the foreign one with
                // getStandardMoney, which does not check the currency CID.
                this.NMPriceToMPrice(entry);

                // The home base-unit list price follows by the same conversion from NPrice.
                this.NPriceToPrice(entry);
            }

            // The order-unit discounted price is derived from DiscountPrice through the unit
            // rate.
            this.DiscountPriceToMDiscountPrice(entry);

            // NDiscountPrice is converted from the home discounted price with getOriginalMoney, so
            // a currency whose CID is zero or less leaves the value unchanged.
            this.DiscountPriceToNDiscountPrice(entry);

            // The foreign order-unit discounted price comes from the home order-unit price set two
            // steps earlier, so this must follow DiscountPriceToMDiscountPrice.
            this.MDiscountPriceToNMDiscountPrice(entry);

            // MTaxPrice = MDiscountPrice * (1 + Tax/100); only with PriceStyle 2 would it instead
            // convert NMTaxPrice to home currency.
            this.MDiscountPriceToMTaxPrice(entry);

            // TaxPrice = DiscountPrice * (1 + Tax/100), for example 9 * 1.13 = 10.17.
            this.DiscountPriceToTaxPrice(entry);

            // The foreign tax prices are converted from the home tax prices, so these two calls
            // must come after the two tax multiplications above.
            this.MTaxPriceToNMTaxPrice(entry);

            // NTaxPrice = getOriginalMoney(TaxPrice), the base-unit counterpart of the previous
            // line.
            this.TaxPriceToNTaxPrice(entry);

            //当金额需要进行取舍时，最后还需要进行一次格式化
            if (this.config.Rounding)
            {
                // With Rounding on, no step has formatted its own result, so all twelve prices,
                // the main totals, the quantities and the discount are formatted together here.
                this.FormatPrice(entry);

                this.FormatTotal(entry);

                this.FormatQty(entry);

                this.FormatDiscount(entry);
            }
        }

        /// <summary>
        /// 成交金额改变重新计算单据 折后总金额,原币折后金额,折后本位币金额, 含税总金额,本位币折后计税金额,折后本位币计税金额.
        /// 根据输入重新计算联动参数
        /// </summary>
        /// <param name="entry"></param>
        public void AllDiscountTotalChange(IBillCalculatorEntity entry)
        {
            // None is used because no price was edited, so AllTotalToPrice may re-derive every
            // price from the new totals.
            this.State = NumericState.None;

            // The edited home discounted total is converted to foreign first, because the discount
            // and tax steps that follow work on foreign totals.
            this.DiscountTotalToNDiscountTotal(entry);

            // An existing NTotal keeps its value and the discount gives way; without one, NTotal
            // is rebuilt from the current discount.
            if (entry.NTotal != null)
            {
                // Discount is recalculated in foreign currency here because the edited home total
                // has just been converted.
                entry.Discount = entry.NDiscountTotal / entry.NTotal;
                if (!this.config.Rounding)
                {
                    entry.Discount = entry.Discount.ToDiscount();
                }
            }
            else
            {
                // NTotal = NDiscountTotal / Discount, and the Max and Min totals are divided the
                // same way; a null or zero Discount sets all three to 0.
                this.NDiscountTotalToNTotal(entry);

                // Home pre-discount totals, including the range totals, are converted from the
                // foreign ones just set.
                this.NTotalToTotal(entry);
            }
            // NTaxTotal = NDiscountTotal * (1 + Tax/100), for example 450 * 1.13 = 508.5, together
            // with the Max and Min tax totals.
            this.NDiscountTotalToNTaxTotal(entry);

            // The home tax total is converted from NTaxTotal, so it follows the foreign tax total
            // and not DiscountTotal times the tax rate.
            this.NTaxTotalToTaxTotal(entry);

            // Foreign tax money is taken from the two foreign totals already updated above.
            this.NTaxMoney(entry);

            // Home tax money is taken from TaxTotal and DiscountTotal, both set earlier in this
            // method.
            this.TaxMoney(entry);

            // 订单数量不为空则以数量进行计算
            if (entry.MQty != null)
            {
                // With an order quantity, prices are divided out of the new totals; State is None
                // here, so every price is open to re-derivation.
                this.AllTotalToPrice(entry);
            }
            else if (entry.NMDiscountPrice != null)
            {
                // Without an order quantity, MQty = NTotal / NMPrice is solved instead; it stays
                // empty when NMPrice is null or zero.
                this.NTotalToMQty(entry);

                // Base quantity from the solved order quantity, Qty = MQty * MUnitRate.
                this.MQtyToQty(entry);

                // Keeps the float quantity in step with the new Qty.
                this.QtyToFloatQty(entry);
            }

            //当金额需要进行取舍时，最后还需要进行一次格式化
            if (this.config.Rounding)
            {
                this.FormatPrice(entry);

                this.FormatTotal(entry);

                this.FormatQty(entry);

                this.FormatDiscount(entry);
            }
        }

        /// <summary>
        /// 本位币含税单价改变触发事件的方法，重新计算主单价 折后单价,折后本位币单价,含税单价,无税价,明细的折后金额
        /// </summary>
        /// <param name="entry"></param>
        public void AllMPriceChange(IBillCalculatorEntity entry)
        {
            // Marks the edited home order-unit price so AllTotalToPrice does not re-derive it from
            // the formatted total.
            this.State = NumericState.MPrice;

            // The order quantity gates this block because MPrice is priced per order unit.
            if (entry.MQty.HasValue)
            {
                // MPrice multiplies MQty, so Total is in order units. MPriceToTotal always
                // overwrites Total, even when MPrice or MQty is null.
                this.MPriceToTotal(entry);

                // DiscountTotal = Total * Discount, for example 1080 * 0.9 = 972.
                this.TotalToDiscountTotal(entry);

                // The home tax total follows the discounted total with the rate rule, since
                // PriceStyle is 0 after InitializeEntry.
                this.DiscountTotalToTaxTotal(entry);

                // NTotal = getOriginalMoney(Total), which leaves the value unchanged when no
                // currency is set or its CID is zero or less.
                this.TotalToNTotal(entry);

                // Foreign discounted total converted from the home one just computed.
                this.DiscountTotalToNDiscountTotal(entry);

                // Foreign tax total converted from the home tax total, matching the other home-led
                // handlers.
                this.TaxTotalToNTaxTotal(entry);

                // NTaxMoney is computed before TaxMoney here; the order does not matter because
                // each reads only its own currency's totals.
                this.NTaxMoney(entry);

                // TaxMoney = TaxTotal - DiscountTotal, plus the Max and Min amounts.
                this.TaxMoney(entry);


            }

            // Total is null here only when MQty or MPrice was empty.
            if (entry.Total != null)
            {
                // 如果数量为空则根据总金额进行计算
                if (!entry.MQty.HasValue)
                {
                    // Solves the order quantity from the total and the edited price; it stays
                    // empty when MPrice is null or zero.
                    this.TotalToMQty(entry);

                    // Base quantity rebuilt from the solved order quantity.
                    this.MQtyToQty(entry);

                    // Float quantity refreshed after the base quantity changes.
                    this.QtyToFloatQty(entry);
                }

                // With MPrice marked in State, the other eleven prices can be re-derived from the
                // totals.
                this.AllTotalToPrice(entry);
            }
            else
            {
                // With no total, the edited price is spread to the other prices by unit rate,
                // discount, tax and currency, in that order.
                this.MPriceToPrice(entry);

                // MDiscountPrice = MPrice * Discount, for example 108 * 0.9 = 97.2.
                this.MPriceToMDiscountPrice(entry);

                // The home order-unit tax price is derived from the discounted price just set.
                this.MDiscountPriceToMTaxPrice(entry);

                // Price was set by MPriceToPrice a few lines up, so DiscountPrice = Price *
                // Discount depends on that step running first.
                this.PriceToDiscountPrice(entry);

                // TaxPrice = DiscountPrice * (1 + Tax/100).
                this.DiscountPriceToTaxPrice(entry);

                // Foreign base-unit list price converted from Price with getOriginalMoney.
                this.PriceToNPrice(entry);

                // Foreign order-unit list price converted from the edited MPrice.
                this.MPriceToNMPrice(entry);

                // Foreign base-unit discounted price converted from the home one.
                this.DiscountPriceToNDiscountPrice(entry);

                // Foreign order-unit discounted price converted from the home one.
                this.MDiscountPriceToNMDiscountPrice(entry);

                // Foreign order-unit tax price converted from the home one set by
                // MDiscountPriceToMTaxPrice.
                this.MTaxPriceToNMTaxPrice(entry);

                // Foreign base-unit tax price converted from the home one set by
                // DiscountPriceToTaxPrice.
                this.TaxPriceToNTaxPrice(entry);
            }

            //当金额需要进行取舍时，最后还需要进行一次格式化
            if (this.config.Rounding)
            {
                this.FormatPrice(entry);

                this.FormatTotal(entry);

                this.FormatQty(entry);

                this.FormatDiscount(entry);
            }
        }

        /// <summary>
        /// 原币折后单价改变时，重新计算单据主价格 折后单价,折后原币单价,折后本位币含税单价,折后本位币单价,含税单价,无税价,
        /// 本位币含税单价,本位币单价，明细的折后金额.
        /// </summary>
        /// <param name="entry"></param>
        public void AllNDiscontPriceChange(IBillCalculatorEntity entry)
        {
            // Marks the edited foreign base-unit discounted price so that no later step derives it
            // again.
            this.State = NumericState.NDiscountPrice;

            // The gate checks MQty although the product below uses Qty; InitializeEntry fills
            // whichever of the two is missing from the other, so both are normally set or both
            // empty.
            if (entry.MQty.HasValue)
            {
                // The edited discounted price is multiplied by Qty to give the discounted foreign
                // total.
                this.NPriceToNDiscountTotal(entry);

                // NTaxTotal and its Max and Min bounds follow the new discounted total by the tax
                // rate.
                this.NDiscountTotalToNTaxTotal(entry);

                // An existing NTotal keeps its value and the discount is recalculated; otherwise
                // NTotal is rebuilt from the current discount.
                if (entry.NTotal != null)
                {
                    // For example, NDiscountTotal 720 over NTotal 800 gives Discount 0.9.
                    entry.Discount = entry.NDiscountTotal / entry.NTotal;
                    if (!this.config.Rounding)
                    {
                        entry.Discount = entry.Discount.ToDiscount();
                    }

                    // An existing NTotal fixes the pre-discount side, so those four prices are
                    // marked and left alone.
                    this.State |= NumericState.NMPrice;
                    this.State |= NumericState.MPrice;
                    this.State |= NumericState.NPrice;
                    this.State |= NumericState.Price;
                }
                else
                {
                    // NTotal = NDiscountTotal / Discount; a null or zero Discount gives 0 for the
                    // main and range totals.
                    this.NDiscountTotalToNTotal(entry);

                    // Home pre-discount totals follow from the foreign totals just set.
                    this.NTotalToTotal(entry);
                }

                // DiscountTotal and its range bounds are converted from the foreign discounted
                // totals with getStandardMoney.
                this.NDiscountTotalToDiscountTotal(entry);

                // Home tax totals converted from the foreign tax totals.
                this.NTaxTotalToTaxTotal(entry);

                // Home tax money is computed after both home totals have been converted.
                this.TaxMoney(entry);

                // Foreign tax money from the foreign totals set above.
                this.NTaxMoney(entry);
            }

            // Non-null whenever MQty was present, because NPriceToNDiscountTotal always assigns
            // it.
            if (entry.NDiscountTotal != null)
            {
                // 如果数量为空则根据总金额进行计算
                if (!entry.MQty.HasValue)
                {
                    // MQty = NTotal / NMPrice; nothing is assigned when NMPrice is null or zero.
                    this.NTotalToMQty(entry);

                    // Base quantity rebuilt from the solved order quantity.
                    this.MQtyToQty(entry);

                    // Float quantity refreshed from the new base quantity.
                    this.QtyToFloatQty(entry);
                }

                // Prices are re-derived from the totals, except NDiscountPrice and any list prices
                // marked above.
                this.AllTotalToPrice(entry);
                // Same early exit as in AllDiscountPriceChange, keeping the price-to-price
                // conversions below from overwriting the total-based prices.
                return;
            }
            else if (entry.NPrice != null)
            {
                // Without totals, Discount is the ratio of the two foreign base-unit prices, for
                // example 8 / 10 = 0.8.
                entry.Discount = entry.NDiscountPrice / entry.NPrice;
                if (!this.config.Rounding)
                {
                    entry.Discount = entry.Discount.ToDiscount();
                }
            }
            else
            {
                // With no list price at all, NMPrice is rebuilt as NMDiscountPrice / Discount; a
                // null or zero Discount gives 0.
                this.NMDiscountPriceToNMPrice(entry);

                // NPrice = NDiscountPrice / Discount, on the same zero rule.
                this.NDiscountPriceToNPrice(entry);

                // Home order-unit list price converted from the foreign one just rebuilt.
                this.NMPriceToMPrice(entry);

                // Home base-unit list price converted from the rebuilt NPrice.
                this.NPriceToPrice(entry);
            }

            // NMDiscountPrice = NDiscountPrice * MUnitRate, for example 9 * 12 = 108.
            this.NDiscountPriceToNMDiscountPrice(entry);

            // Home order-unit discounted price converted from the foreign one just set.
            this.NMDiscountPriceToMDiscountPrice(entry);

            // Home base-unit discounted price converted from the edited foreign price.
            this.NDiscountPriceToDiscountPrice(entry);

            // NMTaxPrice = NMDiscountPrice * (1 + Tax/100).
            this.NMDiscountPriceToNMTaxPrice(entry);

            // NTaxPrice = NDiscountPrice * (1 + Tax/100).
            this.NDiscountPriceToNTaxPrice(entry);

            // Home order-unit tax price converted from the foreign one.
            this.NMTaxPriceToMTaxPrice(entry);

            // Home base-unit tax price converted from the foreign one.
            this.NTaxPriceToTaxPrice(entry);

            //当金额需要进行取舍时，最后还需要进行一次格式化
            if (this.config.Rounding)
            {
                this.FormatPrice(entry);

                this.FormatTotal(entry);

                this.FormatQty(entry);

                this.FormatDiscount(entry);
            }
        }

        /// <summary>
        /// 原币折后总金额改变时，重新计算单据主价格 折后总金额,，原币折后金额，折后本位币金额，含税总金额，本位币折后计税金额，原币折后计税金额.
        /// 根据输入重新计算联动参数
        /// </summary>
        /// <param name="entry"></param>
        public void AllNDiscountTotalChange(IBillCalculatorEntity entry)
        {
            // No price is marked, so every price can follow the new discounted total.
            this.State = NumericState.None;

            // Discount becomes NDiscountTotal / NTotal. Example: 450 / 500 gives 0.9.
            if (entry.NTotal.HasValue)
            {
                entry.Discount = entry.NDiscountTotal / entry.NTotal;
                if (!this.config.Rounding)
                {
                    entry.Discount = entry.Discount.ToDiscount();
                }
            }
            else
            {
                // With no pre-discount total, NTotal = NDiscountTotal / Discount, and the discount
                // is left unchanged.
                this.NDiscountTotalToNTotal(entry);

                // Home pre-discount totals converted from the rebuilt foreign totals.
                this.NTotalToTotal(entry);
            }

            // The tax-inclusive total and the home amounts follow from the edited discounted
            // total.
            this.NDiscountTotalToNTaxTotal(entry);

            // Home discounted totals, including the Max and Min bounds, converted from the edited
            // foreign ones.
            this.NDiscountTotalToDiscountTotal(entry);

            // Home tax totals converted from the foreign tax totals just computed.
            this.NTaxTotalToTaxTotal(entry);

            // Foreign tax money is the foreign tax total minus the edited discounted total.
            this.NTaxMoney(entry);

            // Home tax money from the home totals converted above.
            this.TaxMoney(entry);

            // 订单数量不为空则以数量进行计算
            if (entry.MQty != null)
            {
                // With an order quantity, all prices are divided out of the new totals.
                this.AllTotalToPrice(entry);
            }
            else if (entry.NMDiscountPrice != null)
            {
                // Without an order quantity, MQty = NTotal / NMPrice, which stays empty when
                // NMPrice is null or zero.
                this.NTotalToMQty(entry);

                // Base quantity rebuilt from the solved order quantity.
                this.MQtyToQty(entry);

                // Float quantity refreshed from the new base quantity.
                this.QtyToFloatQty(entry);
            }

            //当金额需要进行取舍时，最后还需要进行一次格式化
            if (this.config.Rounding)
            {
                this.FormatPrice(entry);

                this.FormatTotal(entry);

                this.FormatQty(entry);

                this.FormatDiscount(entry);
            }
        }

        /// <summary>
        /// 原币含税单价改变触发事件的方法，重新计算含税单价
        /// </summary>
        /// <param name="entry"></param>
        public void AllNMDiscontPriceChange(IBillCalculatorEntity entry)
        {
            // Marks the edited foreign order-unit discounted price; the conversions below set
            // further bits as they run.
            this.State = NumericState.NMDiscountPrice;

            // A zero or negative discount forces the edited price to 0, so the line cannot carry a
            // price while fully discounted.
            if (entry.Discount <= 0)
            {
                // Zeroes the price the user entered; with a null Discount the comparison is false
                // and the price is kept.
                entry.NMDiscountPrice = 0;
            }
            // Because of the `||`, this condition holds unless a bound is null in both checks. A
            // missing bound on its own (null != 0) does not skip the block.
            if ((entry.MinMQty.HasValue || entry.MinMQty != 0) && (entry.MaxMQty.HasValue || entry.MaxMQty != 0))
            {
                // NTotal is built from NMPrice before the edited discounted price is applied, then
                // rebuilt from the new discounted total at the end of the block.
                this.MQtyToNTotal(entry);

                // NDiscountTotal = NMDiscountPrice * MQty, for example 108 * 10 = 1080, with the
                // Max and Min totals from MaxMQty and MinMQty.
                this.NMDiscountPriceToNDiscountTotal(entry);

                // Home pre-discount totals are converted from the NTotal built from NMPrice; they
                // are converted again at the end of the block after NTotal is rebuilt.
                this.NTotalToTotal(entry);

                // Foreign tax totals follow the new discounted totals.
                this.NDiscountTotalToNTaxTotal(entry);

                // Home discounted totals converted from the foreign ones.
                this.NDiscountTotalToDiscountTotal(entry);

                // Home tax totals converted from the foreign tax totals.
                this.NTaxTotalToTaxTotal(entry);

                // Home tax money from the converted home totals.
                this.TaxMoney(entry);

                // Foreign tax money from the foreign totals.
                this.NTaxMoney(entry);

                // NTotal is recomputed from the new NDiscountTotal and Discount, replacing the
                // value from the first step.
                this.NDiscountTotalToNTotal(entry);

                // Second conversion of the pre-discount totals, so the home values match the
                // rebuilt NTotal.
                this.NTotalToTotal(entry);
            }

            // Only the float quantity is refreshed; an edited price does not change Qty or MQty
            // here.
            this.QtyToFloatQty(entry);

            // NDiscountPrice = NMDiscountPrice / MUnitRate, for example 108 / 12 = 9; a null or
            // zero rate gives 0.
            this.NMDiscountPriceToNDiscountPrice(entry);

            // Home order-unit discounted price converted from the edited foreign one.
            this.NMDiscountPriceToMDiscountPrice(entry);

            // NMTaxPrice = NMDiscountPrice * (1 + Tax/100), for example 108 * 1.13 = 122.04.
            this.NMDiscountPriceToNMTaxPrice(entry);

            // If a list price exists, the discount follows from the edited price. Otherwise the
            // list price follows from the discount.
            if (entry.NMPrice != null)
            {
                // For example, NMDiscountPrice 108 over NMPrice 120 gives Discount 0.9.
                entry.Discount = entry.NMDiscountPrice / entry.NMPrice;
                if (!this.config.Rounding)
                {
                    entry.Discount = entry.Discount.ToDiscount();
                }
            }
            else
            {
                // NMPrice = NMDiscountPrice / Discount; a null or zero Discount gives 0.
                this.NMDiscountPriceToNMPrice(entry);

                // NPrice = NDiscountPrice / Discount, using the NDiscountPrice set a few lines up.
                this.NDiscountPriceToNPrice(entry);

                // Home order-unit list price converted from the rebuilt foreign one.
                this.NMPriceToMPrice(entry);

                // Home base-unit list price converted from the rebuilt NPrice.
                this.NPriceToPrice(entry);
            }

            // Home base-unit discounted price converted from NDiscountPrice.
            this.NDiscountPriceToDiscountPrice(entry);

            // NTaxPrice = NDiscountPrice * (1 + Tax/100).
            this.NDiscountPriceToNTaxPrice(entry);

            // Home order-unit tax price converted from NMTaxPrice.
            this.NMTaxPriceToMTaxPrice(entry);

            // Home base-unit tax price converted from NTaxPrice.
            this.NTaxPriceToTaxPrice(entry);

            //当金额需要进行取舍时，最后还需要进行一次格式化
            if (this.config.Rounding)
            {
                this.FormatPrice(entry);

                this.FormatTotal(entry);

                this.FormatQty(entry);

                this.FormatDiscount(entry);
            }
        }

        /// <summary>
        /// 原币本位币含税触发事件时，更新明细计算主价格 原币本位币含税单价,折后单价,折后本位币单价,折后本位币含税单价,原币折后单价,折后含税单价,折后无税单价，明细的折后金额.
        /// </summary>
        /// <param name="entry"></param>
        public void AllNMPriceChange(IBillCalculatorEntity entry)
        {
            // Marks the edited foreign order-unit list price so that later derivations keep it.
            this.State = NumericState.NMPrice;

            // Same bound check as AllNMDiscontPriceChange: only null values skip the total
            // recalculation.
            if ((entry.MinMQty.HasValue || entry.MinMQty != 0) && (entry.MaxMQty.HasValue || entry.MaxMQty != 0))
            {
                // NTotal = MQty * NMPrice, for example 10 * 120 = 1200, with the Max and Min
                // totals from the quantity bounds.
                this.MQtyToNTotal(entry);

                // NDiscountTotal = NTotal * Discount, for example 1200 * 0.9 = 1080; the current
                // discount is kept.
                this.NTotalToNDiscountTotal(entry);

                // Foreign tax totals follow the discounted totals by the tax rate.
                this.NDiscountTotalToNTaxTotal(entry);

                // Home pre-discount totals converted from the foreign ones.
                this.NTotalToTotal(entry);

                // Home discounted totals converted from the foreign ones.
                this.NDiscountTotalToDiscountTotal(entry);

                // Home tax totals converted from the foreign tax totals.
                this.NTaxTotalToTaxTotal(entry);

                // Foreign tax money from the foreign totals.
                this.NTaxMoney(entry);

                // Home tax money from the home totals.
                this.TaxMoney(entry);
            }

            // Only the float quantity is refreshed; the quantities themselves are not changed by a
            // price edit.
            this.QtyToFloatQty(entry);

            // NPrice = NMPrice / MUnitRate, for example 120 / 12 = 10; a null or zero rate gives
            // 0.
            this.NMPriceToNPrice(entry);

            // NMDiscountPrice = NMPrice * Discount, for example 120 * 0.9 = 108.
            this.NMPriceToNMDiscountPrice(entry);

            // NDiscountPrice = NPrice * Discount, so it must follow the NPrice step above.
            this.NPriceToNDiscountPrice(entry);

            // NMTaxPrice from NMDiscountPrice by the tax rate.
            this.NMDiscountPriceToNMTaxPrice(entry);

            // NTaxPrice from NDiscountPrice by the tax rate.
            this.NDiscountPriceToNTaxPrice(entry);

            // Home order-unit list price converted from the edited foreign one.
            this.NMPriceToMPrice(entry);

            // Home base-unit list price converted from NPrice.
            this.NPriceToPrice(entry);

            // Home order-unit discounted price converted from NMDiscountPrice.
            this.NMDiscountPriceToMDiscountPrice(entry);

            // Home base-unit discounted price converted from NDiscountPrice.
            this.NDiscountPriceToDiscountPrice(entry);

            // Home order-unit tax price converted from NMTaxPrice.
            this.NMTaxPriceToMTaxPrice(entry);

            // Home base-unit tax price converted from NTaxPrice.
            this.NTaxPriceToTaxPrice(entry);

            //当金额需要进行取舍时，最后还需要进行一次格式化
            if (this.config.Rounding)
            {
                this.FormatPrice(entry);

                this.FormatTotal(entry);

                this.FormatQty(entry);

                this.FormatDiscount(entry);
            }
        }

        /// <summary>
        /// 原币进项含税单价改变触发事件的方法，重新进行明细计算
        /// </summary>
        /// <param name="entry"></param>
        public void AllNMTaxPriceChange(IBillCalculatorEntity entry)
        {
            // Marks the edited foreign order-unit tax price; the tax-inclusive side leads every
            // derivation below.
            this.State = NumericState.NMTaxPrice;

            // A zero or negative discount zeroes the edited tax-inclusive price.
            if (entry.Discount <= 0)
            {
                // A null Discount makes the comparison false, so the entered price is kept.
                entry.NMTaxPrice = 0;
            }

            // Same null-only bound check as the other order-price handlers.
            if ((entry.MinMQty.HasValue || entry.MinMQty != 0) && (entry.MaxMQty.HasValue || entry.MaxMQty != 0))
            {
                // The tax-inclusive total leads here, and the untaxed totals are derived by
                // dividing out (1 + Tax/100).
                this.MQtyToNTaxTotal(entry);

                // NDiscountTotal = NTaxTotal / (1 + Tax/100), for example 1130 / 1.13 = 1000.
                this.NTaxTotalToNDiscountTotal(entry);

                // NTotal = NDiscountTotal / Discount, for example 1000 / 0.8 = 1250; a null or
                // zero Discount gives 0.
                this.NDiscountTotalToNTotal(entry);

                // Home pre-discount totals converted from the foreign ones.
                this.NTotalToTotal(entry);

                // Home discounted totals converted from the foreign ones.
                this.NDiscountTotalToDiscountTotal(entry);

                // Home tax totals converted from the foreign tax totals set first in this block.
                this.NTaxTotalToTaxTotal(entry);

                // Home tax money from the converted home totals.
                this.TaxMoney(entry);

                // Foreign tax money from the foreign totals.
                this.NTaxMoney(entry);
            }

            // Float quantity refreshed; the quantities are not changed by the price edit.
            this.QtyToFloatQty(entry);

            // NTaxPrice = NMTaxPrice / MUnitRate; a null or zero rate gives 0.
            this.NMTaxPriceToNTaxPrice(entry);

            // NMDiscountPrice = NMTaxPrice / (1 + Tax/100), for example 113 / 1.13 = 100.
            this.NMTaxPriceToNMDiscountPrice(entry);

            // NDiscountPrice comes from the NTaxPrice set two lines up, so the order of these
            // steps matters.
            this.NTaxPriceToNDiscountPrice(entry);

            // NMPrice = NMDiscountPrice / Discount; a null or zero Discount gives 0.
            this.NMDiscountPriceToNMPrice(entry);

            // NPrice = NDiscountPrice / Discount, on the same zero rule.
            this.NDiscountPriceToNPrice(entry);

            // Home order-unit list price converted from NMPrice.
            this.NMPriceToMPrice(entry);

            // Home base-unit list price converted from NPrice.
            this.NPriceToPrice(entry);

            // Home order-unit discounted price converted from NMDiscountPrice.
            this.NMDiscountPriceToMDiscountPrice(entry);

            // Home base-unit discounted price converted from NDiscountPrice.
            this.NDiscountPriceToDiscountPrice(entry);

            // Home order-unit tax price converted from the edited foreign price.
            this.NMTaxPriceToMTaxPrice(entry);

            // Home base-unit tax price converted from NTaxPrice.
            this.NTaxPriceToTaxPrice(entry);

            //当金额需要进行取舍时，最后还需要进行一次格式化
            if (this.config.Rounding)
            {
                this.FormatPrice(entry);

                this.FormatTotal(entry);

                this.FormatQty(entry);

                this.FormatDiscount(entry);
            }
        }

        /// <summary>
        /// 成交原币无税价改变时，重新计算单据主价格 原币折后单价,原币折后含税单价,原币无税价,含税单价,本位币含税单价,本位币单价，明细的折后金额.
        /// </summary>
        /// <param name="entry"></param>
        public void AllNPriceChange(IBillCalculatorEntity entry)
        {
            // Marks the edited foreign base-unit list price so that AllTotalToPrice keeps it.
            this.State = NumericState.NPrice;

            // Without Qty nothing is multiplied. If NTotal still exists, Qty is solved from NTotal
            // / NPrice below.
            if (entry.Qty.HasValue)
            {
                // NTotal = Qty * NPrice, for example 36 * 10 = 360.
                this.QtyToNTotal(entry);

                // NDiscountTotal = NTotal * Discount, with the range totals scaled the same way.
                this.NTotalToNDiscountTotal(entry);

                // Foreign tax totals follow the discounted totals by the tax rate.
                this.NDiscountTotalToNTaxTotal(entry);

                // Home pre-discount totals converted from the foreign ones.
                this.NTotalToTotal(entry);

                // Home discounted totals converted from the foreign ones.
                this.NDiscountTotalToDiscountTotal(entry);

                // Home tax totals converted from the foreign tax totals.
                this.NTaxTotalToTaxTotal(entry);

                // Foreign tax money from the foreign totals.
                this.NTaxMoney(entry);

                // Home tax money from the home totals.
                this.TaxMoney(entry);
            }

            if (entry.NTotal != null)
            {
                // 如果数量为空则根据总金额进行计算
                if (!entry.Qty.HasValue)
                {
                    // Qty = NTotal / NPrice, for example 360 / 10 = 36; nothing is assigned when
                    // NPrice is null or zero.
                    this.NTotalToQty(entry);

                    // MQty = Qty / MUnitRate, so the order quantity follows the solved base
                    // quantity.
                    this.QtyToMQty(entry);

                    // Float quantity refreshed from the solved base quantity.
                    this.QtyToFloatQty(entry);
                }

                // With NPrice marked, the remaining prices are divided out of the totals.
                this.AllTotalToPrice(entry);
                // Returns early so the direct price conversions in the else branch never run after
                // prices have been taken from the totals.
                return;
            }
            else
            {
                // NMPrice = NPrice * MUnitRate, for example 10 * 12 = 120; a null or zero rate
                // gives 0.
                this.NPriceToNMPrice(entry);

                // NMDiscountPrice = NMPrice * Discount.
                this.NMPriceToNMDiscountPrice(entry);

                // NDiscountPrice = NPrice * Discount.
                this.NPriceToNDiscountPrice(entry);

                // NMTaxPrice from NMDiscountPrice by the tax rate.
                this.NMDiscountPriceToNMTaxPrice(entry);

                // NTaxPrice from NDiscountPrice by the tax rate.
                this.NDiscountPriceToNTaxPrice(entry);

                // Home order-unit list price converted from NMPrice.
                this.NMPriceToMPrice(entry);

                // Home base-unit list price converted from the edited NPrice.
                this.NPriceToPrice(entry);

                // Home order-unit discounted price converted from NMDiscountPrice.
                this.NMDiscountPriceToMDiscountPrice(entry);

                // Home base-unit discounted price converted from NDiscountPrice.
                this.NDiscountPriceToDiscountPrice(entry);

                // Home order-unit tax price converted from NMTaxPrice.
                this.NMTaxPriceToMTaxPrice(entry);

                // Home base-unit tax price converted from NTaxPrice.
                this.NTaxPriceToTaxPrice(entry);
            }

            //当金额需要进行取舍时，最后还需要进行一次格式化
            if (this.config.Rounding)
            {
                this.FormatPrice(entry);

                this.FormatTotal(entry);

                this.FormatQty(entry);

                this.FormatDiscount(entry);
            }
        }

        /// <summary>
        /// 成交原币折后计税金额改变时，重新计算单据主价格 原币折后计税金额.
        /// 根据输入重新计算联动参数
        /// </summary>
        /// <param name="entry"></param>
        public void AllNTaxMoneyChange(IBillCalculatorEntity entry)
        {
            // Tax is a percentage, so the multiplier is 1 + Tax/100. Example: Tax 13 gives 1.13.
            const int taxMoneyNumber = 1;
            const int percentThan = 100;

            // State starts empty; the two order-unit prices set below are marked by hand so that
            // AllTotalToPrice keeps them.
            this.State = NumericState.None;

            // The scaling below needs a discounted total, so a missing one is first rebuilt from
            // NTotal when that exists.
            if (!entry.NDiscountTotal.HasValue)
            {
                if (entry.NTotal.HasValue)
                {
                    // NDiscountTotal = NTotal * Discount, with the range totals scaled the same
                    // way.
                    this.NTotalToNDiscountTotal(entry);

                    // Home discounted totals follow the rebuilt foreign ones.
                    this.NDiscountTotalToDiscountTotal(entry);
                }
            }

            // When there is a previous tax amount, the discounted total is scaled by the ratio of
            // new to old tax. Example: 1000 * 130 / 100 gives 1300. A missing or non-positive old
            // amount leaves the total unchanged.
            if (entry.OldNTaxMoney.GetValueOrDefault() > 0)
            {
                entry.NDiscountTotal = entry.NDiscountTotal * entry.NTaxMoney / entry.OldNTaxMoney;
            }
            // Formats the scaled total only under per-step rounding.
            if (!this.config.Rounding)
            {
                entry.NDiscountTotal = entry.NDiscountTotal.ToTotal();
            }
            // A zero MQty leaves the price as it was. A null MQty gives null.
            if (entry.MQty != 0)
            {
                // NMDiscountPrice = NDiscountTotal / MQty, for example 1300 / 10 = 130.
                entry.NMDiscountPrice = entry.NDiscountTotal / entry.MQty;
            }
            // The bit is set even when MQty is 0 and the price was not recomputed, so
            // AllTotalToPrice still keeps the previous value.
            this.State |= NumericState.NMDiscountPrice;
            if (!this.config.Rounding)
            {
                // Formats the order-unit discounted price only under per-step rounding.
                entry.NMDiscountPrice = entry.NMDiscountPrice.ToPrice();
            }
            // Discount is re-derived from the scaled total over NTotal, for example 1300 / 1500
            // gives about 0.867; a null NTotal makes it null.
            entry.Discount = entry.NDiscountTotal / entry.NTotal;
            if (!this.config.Rounding)
            {
                entry.Discount = entry.Discount.ToDiscount();
            }
            // NTaxTotal is rebuilt from the scaled discounted total, so it follows the rate rule
            // and not the typed tax amount.
            entry.NTaxTotal = entry.NDiscountTotal * (taxMoneyNumber + (entry.Tax / percentThan));
            if (!this.config.Rounding)
            {
                entry.NTaxTotal = entry.NTaxTotal.ToTotal();
            }
            if (entry.MQty != 0)
            {
                // NMTaxPrice = NTaxTotal / MQty, for example 1469 / 10 = 146.9.
                entry.NMTaxPrice = entry.NTaxTotal / entry.MQty;
            }
            // As with NMDiscountPrice, the bit is set whether or not the price was recomputed.
            this.State |= NumericState.NMTaxPrice;
            if (!this.config.Rounding)
            {
                // Formats the order-unit tax price only under per-step rounding.
                entry.NMTaxPrice = entry.NMTaxPrice.ToPrice();
            }
            // TaxMoney is converted from NTaxMoney with the same currency rule as the other home
            // amounts.
            this.NTaxMoneyToTaxMoney(entry);

            // Home discounted totals converted from the scaled foreign totals.
            this.NDiscountTotalToDiscountTotal(entry);

            // Home tax totals converted from the rebuilt foreign tax totals.
            this.NTaxTotalToTaxTotal(entry);

            if (entry.MQty != null)
            {
                // AllTotalToPrice derives the remaining ten prices; NMDiscountPrice and NMTaxPrice
                // are skipped because their bits are set.
                this.AllTotalToPrice(entry);
            }
            else if (entry.NMDiscountPrice != null)
            {
                // Without an order quantity, MQty = NTotal / NMPrice, which stays empty when
                // NMPrice is null or zero.
                this.NTotalToMQty(entry);

                // Base quantity rebuilt from the solved order quantity.
                this.MQtyToQty(entry);

                // Float quantity refreshed from the new base quantity.
                this.QtyToFloatQty(entry);
            }

            //当金额需要进行取舍时，最后还需要进行一次格式化
            if (this.config.Rounding)
            {
                this.FormatPrice(entry);

                this.FormatTotal(entry);

                this.FormatQty(entry);

                this.FormatDiscount(entry);
            }
        }

        /// <summary>
        /// 成交原币含税金额改变时，重新计算单据主价格 原币折后含税金额.
        /// 根据输入重新计算联动参数
        /// </summary>
        /// <param name="entry"></param>
        public void AllNTaxTotalChange(IBillCalculatorEntity entry)
        {
            // No price is marked, so AllTotalToPrice re-derives every price from the new totals.
            this.State = NumericState.None;

            // NDiscountTotal = NTaxTotal / (1 + Tax/100), for example 1130 / 1.13 = 1000, with the
            // range totals divided the same way.
            this.NTaxTotalToNDiscountTotal(entry);

            // NTotal = NDiscountTotal / Discount; the discount stays and the pre-discount total
            // moves.
            this.NDiscountTotalToNTotal(entry);

            // Home pre-discount totals converted from the foreign ones.
            this.NTotalToTotal(entry);

            // Home discounted totals converted from the foreign ones.
            this.NDiscountTotalToDiscountTotal(entry);

            // Home tax totals converted from the edited foreign tax total.
            this.NTaxTotalToTaxTotal(entry);

            // Home tax money from the converted home totals.
            this.TaxMoney(entry);

            // Foreign tax money is the edited tax total minus the derived discounted total.
            this.NTaxMoney(entry);

            // 订单数量不为空则以数量进行计算
            if (entry.MQty != null)
            {
                // With an order quantity, every price is divided out of the new totals.
                this.AllTotalToPrice(entry);
            }
            else if (entry.NTotal != null)
            {
                // Without an order quantity, MQty = NTotal / NMPrice; this branch checks only that
                // NTotal exists.
                this.NTotalToMQty(entry);

                // Base quantity rebuilt from the solved order quantity.
                this.MQtyToQty(entry);

                // Float quantity refreshed from the new base quantity.
                this.QtyToFloatQty(entry);
            }

            //当金额需要进行取舍时，最后还需要进行一次格式化
            if (this.config.Rounding)
            {
                this.FormatPrice(entry);

                this.FormatTotal(entry);

                this.FormatQty(entry);

                this.FormatDiscount(entry);
            }
        }

        /// <summary>
        /// 成交原币无税金额改变时，重新计算单据主价格 原币折后金额,原币折后含税金额,含税总金额,本位币折后计税金额
        /// 根据输入重新计算联动参数
        /// </summary>
        /// <param name="entry"></param>
        public void AllNTotalChange(IBillCalculatorEntity entry)
        {
            // No price is marked, so every price can follow the new foreign pre-discount total.
            this.State = NumericState.None;

            // NDiscountTotal = NTotal * Discount, for example 500 * 0.9 = 450.
            this.NTotalToNDiscountTotal(entry);

            // Foreign tax totals follow the discounted totals by the tax rate.
            this.NDiscountTotalToNTaxTotal(entry);

            // Home pre-discount totals converted from the edited foreign totals.
            this.NTotalToTotal(entry);

            // Home discounted totals converted from the foreign ones.
            this.NDiscountTotalToDiscountTotal(entry);

            // Home tax totals converted from the foreign tax totals.
            this.NTaxTotalToTaxTotal(entry);

            // Foreign tax money from the foreign totals.
            this.NTaxMoney(entry);

            // Home tax money from the home totals.
            this.TaxMoney(entry);

            // 订单数量不为空则以数量进行计算
            if (entry.MQty != null)
            {
                // With an order quantity, every price is divided out of the new totals.
                this.AllTotalToPrice(entry);
            }
            else if (entry.NMPrice.HasValue)
            {
                // MQty = NDiscountTotal / NMDiscountPrice; nothing is assigned when
                // NMDiscountPrice is null or zero.
                this.NDiscountTotalToMQty(entry);

                // Base quantity rebuilt from the solved order quantity.
                this.MQtyToQty(entry);

                // Float quantity refreshed from the new base quantity.
                this.QtyToFloatQty(entry);
            }

            //当金额需要进行取舍时，最后还需要进行一次格式化
            if (this.config.Rounding)
            {
                this.FormatPrice(entry);

                this.FormatTotal(entry);

                this.FormatQty(entry);

                this.FormatDiscount(entry);
            }
        }

        /// <summary>
        /// 成交含税单价改变时，重新计算单据主价格 折后单价,折后本位币单价,折后本位币含税单价,折后单价,折后含税单价,
        /// 无税价,本位币含税单价,本位币单价，明细的折后金额.
        /// </summary>
        /// <param name="entry"></param>
        public void AllPriceChange(IBillCalculatorEntity entry)
        {
            // Marks the edited home base-unit list price so that AllTotalToPrice keeps it.
            this.State = NumericState.Price;

            // Price is per base unit, so the base quantity gates the total.
            if (entry.Qty.HasValue)
            {
                // Total = Price * Qty, for example 10 * 36 = 360.
                this.PriceToTotal(entry);

                // DiscountTotal = Total * Discount.
                this.TotalToDiscountTotal(entry);

                // Home tax total from the home discounted total by the tax rate.
                this.DiscountTotalToTaxTotal(entry);

                // Foreign pre-discount total converted from Total.
                this.TotalToNTotal(entry);

                // Foreign discounted total converted from the home one.
                this.DiscountTotalToNDiscountTotal(entry);

                // Unlike the MPrice and home-total handlers, the foreign tax total is computed
                // here from the foreign discounted total by the tax rate, not converted from
                // TaxTotal.
                this.NDiscountTotalToNTaxTotal(entry);

                // Foreign tax money from the foreign totals.
                this.NTaxMoney(entry);

                // Home tax money from the home totals.
                this.TaxMoney(entry);
            }

            // Total is empty here only when Qty or Price was missing; then prices are spread
            // directly instead of through totals.
            if (entry.Total.HasValue)
            {
                // 如果数量为空则根据总金额进行计算
                if (!entry.Qty.HasValue)
                {
                    // Qty = Total / Price, for example 360 / 10 = 36; nothing is assigned when
                    // Price is null or zero.
                    this.TotalToQty(entry);

                    // Order quantity follows the solved base quantity by MUnitRate.
                    this.QtyToMQty(entry);

                    // Float quantity refreshed from the solved base quantity.
                    this.QtyToFloatQty(entry);
                }

                // With Price marked, the other prices are divided out of the totals.
                this.AllTotalToPrice(entry);
            }
            else
            {
                // MPrice = Price * MUnitRate, for example 10 * 12 = 120.
                this.PriceToMPrice(entry);

                // MDiscountPrice = MPrice * Discount.
                this.MPriceToMDiscountPrice(entry);

                // Home order-unit tax price from MDiscountPrice.
                this.MDiscountPriceToMTaxPrice(entry);

                // DiscountPrice = Price * Discount.
                this.PriceToDiscountPrice(entry);

                // TaxPrice = DiscountPrice * (1 + Tax/100).
                this.DiscountPriceToTaxPrice(entry);

                // Foreign base-unit list price converted from Price.
                this.PriceToNPrice(entry);

                // Foreign order-unit list price converted from MPrice.
                this.MPriceToNMPrice(entry);

                // Foreign base-unit discounted price converted from DiscountPrice.
                this.DiscountPriceToNDiscountPrice(entry);

                // Foreign order-unit discounted price converted from MDiscountPrice.
                this.MDiscountPriceToNMDiscountPrice(entry);

                // Foreign order-unit tax price converted from MTaxPrice.
                this.MTaxPriceToNMTaxPrice(entry);

                // Foreign base-unit tax price converted from TaxPrice.
                this.TaxPriceToNTaxPrice(entry);
            }

            //当金额需要进行取舍时，最后还需要进行一次格式化
            if (this.config.Rounding)
            {
                this.FormatPrice(entry);

                this.FormatTotal(entry);

                this.FormatQty(entry);

                this.FormatDiscount(entry);
            }
        }

        /// <summary>
        /// 成交数量发生改变重新计算单据主价格 所有价格,及明细的金额.
        /// </summary>
        /// <param name="entry"></param>
        public void AllqtyChange(IBillCalculatorEntity entry)
        {
            // The numbers are calculation-rule codes: 0 leads with pre-discount values, 1 with
            // discounted values and 2 with tax-inclusive values.
            const int buyPreDiscountRule = 0;
            const int salePreDiscountRule = 0;
            const int buyDiscountedRule = 1;
            const int saleDiscountedRule = 1;
            const int buyTaxInclusiveRule = 2;
            const int saleTaxInclusiveRule = 2;

            // Rule value 0 makes pre-discount amounts lead, 1 makes discounted amounts lead and 2
            // makes tax-inclusive amounts lead. The buy rule applies to buy bills and the sale
            // rule to sale bills, and the first matching group that has a value wins.
            if (buyPreDiscountRule == this.config.BuyBaseCalcuRule && this.IsBuyBill(entry.BillType) || salePreDiscountRule ==
                this.config.SaleBaseCalcuRule && this.IsSaleBill(entry.BillType))
            {
                // 订单单价如果不为空,则以它为准进行计算
                if (entry.NTotal.HasValue || entry.NMPrice.HasValue)
                {
                    // When both the order price and the total exist, the order price leads.
                    if (entry.NMPrice.HasValue)
                    {
                        // NMPriceChange runs InitializeEntry again and AllNMPriceChange replaces
                        // State with NMPrice, so the Qty or MQty bit set by the caller is dropped.
                        this.NMPriceChange(entry);
                    }
                    else if (entry.NTotal.HasValue)
                    {
                        // Only NTotal exists, so the total stays and the prices follow the new
                        // quantity through AllNTotalChange.
                        this.NTotalChange(entry);
                    }

                    // The delegated change handler has already recalculated the whole line, so the
                    // fallback below must not run.
                    return;
                }
            }

            // Reached when rule 0 does not apply or its leading fields are both empty.
            if (buyDiscountedRule == this.config.BuyBaseCalcuRule && this.IsBuyBill(entry.BillType) || saleDiscountedRule ==
                     this.config.SaleBaseCalcuRule && this.IsSaleBill(entry.BillType))
            {
                // 订单单价如果不为空,则以它为准进行计算
                if (entry.NDiscountTotal.HasValue || entry.NMDiscountPrice.HasValue)
                {
                    // When both exist, the discounted order price leads over the discounted total.
                    if (entry.NMDiscountPrice.HasValue)
                    {
                        // Delegates to the full discounted-price handler, which rebuilds the
                        // totals from the new MQty.
                        this.NMDiscountPriceChange(entry);
                    }
                    else if (entry.NDiscountTotal.HasValue)
                    {
                        // Only the discounted total exists, so it stays and the discounted prices
                        // follow the new quantity.
                        this.NDiscountTotalChange(entry);
                    }

                    // The delegated handler has already recalculated and formatted the line.
                    return;
                }
            }

            // Reached when neither rule 0 nor rule 1 produced a result.
            if (buyTaxInclusiveRule == this.config.BuyBaseCalcuRule && this.IsBuyBill(entry.BillType) || saleTaxInclusiveRule ==
                     this.config.SaleBaseCalcuRule && this.IsSaleBill(entry.BillType))
            {
                // 订单单价如果不为空,则以它为准进行计算
                if (entry.NTaxTotal.HasValue || entry.NMTaxPrice.HasValue)
                {
                    // When both exist, the tax-inclusive order price leads over the tax-inclusive
                    // total.
                    if (entry.NMTaxPrice.HasValue)
                    {
                        // Rebuilds the tax-inclusive total as MQty * NMTaxPrice and derives the
                        // other prices and totals from it.
                        this.NMTaxPriceChange(entry);
                    }
                    else if (entry.NTaxTotal.HasValue)
                    {
                        // Only the tax-inclusive total exists, so it stays and the prices follow
                        // the new quantity.
                        this.NTaxTotalChange(entry);
                    }

                    // Same early exit as the two rule blocks above.
                    return;
                }
            }

            // This fallback runs when no calculation rule applies or the leading field is empty:
            // the pre-discount order price is kept and every total is rebuilt from the new
            // quantity.
            if (entry.NMPrice.HasValue)
            {
                // NTotal = MQty * NMPrice, for example 10 * 120 = 1200, with range totals from the
                // quantity bounds.
                this.MQtyToNTotal(entry);

                // NDiscountTotal = NTotal * Discount, keeping the current discount.
                this.NTotalToNDiscountTotal(entry);

                // Foreign tax totals follow the discounted totals by the tax rate.
                this.NDiscountTotalToNTaxTotal(entry);

                // Home pre-discount totals converted from the foreign ones.
                this.NTotalToTotal(entry);

                // Home discounted totals converted from the foreign ones.
                this.NDiscountTotalToDiscountTotal(entry);

                // Home tax totals converted from the foreign tax totals.
                this.NTaxTotalToTaxTotal(entry);

                // Foreign tax money from the foreign totals.
                this.NTaxMoney(entry);

                // Home tax money from the home totals.
                this.TaxMoney(entry);

                // Marking NMPrice keeps a later AllTotalToPrice from deriving the user's order
                // price back out of the rounded total.
                this.State |= NumericState.NMPrice;
            }

            //当金额需要进行取舍时，最后还需要进行一次格式化
            if (this.config.Rounding)
            {
                // Only totals are rebuilt in the fallback; prices are formatted here but not
                // re-derived.
                this.FormatPrice(entry);

                this.FormatTotal(entry);

                this.FormatQty(entry);

                this.FormatDiscount(entry);
            }
        }

        /// <summary>
        /// 判断传入的State值是否包含在State中
        /// </summary>
        /// <param name="State">NumericState类型</param>
        /// <returns>True：包含，false：不包含</returns>
        private bool containState(NumericState State)
        {
            // True only when every bit of the argument is set. Passing NumericState.None always
            // returns true.
            return (this.State & State) == State;
        }

        /// <summary>
        /// 根据总金额重新计算单据价格
        /// </summary>
        /// <param name="entry"></param>
        public void AllTotalToPrice(IBillCalculatorEntity entry)
        {
            // Same rule codes as in AllqtyChange; the branch chosen sets the order in which prices
            // are divided out of the totals.
            const int buyPreDiscountRule = 0;
            const int salePreDiscountRule = 0;
            const int buyDiscountedRule = 1;
            const int saleDiscountedRule = 1;
            const int buyTaxInclusiveRule = 2;
            const int saleTaxInclusiveRule = 2;

            // Rule 0 derives the foreign order-unit prices first, then the home order-unit,
            // foreign base-unit and home base-unit prices.
            if (buyPreDiscountRule == this.config.BuyBaseCalcuRule && this.IsBuyBill(entry.BillType) || salePreDiscountRule ==
                this.config.SaleBaseCalcuRule && this.IsSaleBill(entry.BillType))
            {
                // Every price already set by the triggering handler carries a State bit and is
                // skipped here, so a price the user typed is never overwritten by a value derived
                // from rounded totals.
                if (!this.containState(NumericState.NMPrice))
                {
                    // The order of the twelve steps matters. Each derivation can copy a sibling
                    // price whose State bit an earlier step set, for example when MUnitRate, Rate
                    // or Discount is 1 or Tax is 0, so reordering changes which value is copied
                    // instead of divided.
                    this.NTotalToNMPrice(entry);
                }

                // Skipped when the triggering handler already marked the discounted order price,
                // as AllNMDiscontPriceChange does.
                if (!this.containState(NumericState.NMDiscountPrice))
                {
                    // NMDiscountPrice = NDiscountTotal / MQty unless a shortcut copies NMPrice
                    // (Discount 1), NMTaxPrice (Tax 0), NDiscountPrice (MUnitRate 1) or
                    // MDiscountPrice (Rate 1).
                    this.NDiscountTotalToNMDiscountPrice(entry);
                }

                // Left alone when the tax-inclusive order price was the edited field.
                if (!this.containState(NumericState.NMTaxPrice))
                {
                    // NMTaxPrice = NTaxTotal / MQty; a null or zero NTaxTotal falls back to
                    // NMDiscountPrice * (1 + Tax/100), and PriceStyle 2 leaves it untouched.
                    this.NTaxTotalToNMTaxPrice(entry);
                }

                // Left alone when the home order-unit list price was edited or fixed by the
                // handler.
                if (!this.containState(NumericState.MPrice))
                {
                    // MPrice is the home NTotal, formatted with ToTotal, divided by MQty, unless
                    // MUnitRate 1, Discount 1 or Rate 1 lets it copy a marked sibling.
                    this.NTotalToMPrice(entry);
                }

                // Left alone when already marked.
                if (!this.containState(NumericState.MDiscountPrice))
                {
                    // MDiscountPrice is the home discounted total, formatted with ToTotal, divided
                    // by MQty; with Rate 1 it copies the NMDiscountPrice set above.
                    this.NDiscountTotalToMDiscountPrice(entry);
                }

                // Left alone when already marked.
                if (!this.containState(NumericState.MTaxPrice))
                {
                    // MTaxPrice is read from the home TaxTotal directly, not converted from
                    // NMTaxPrice; a null or zero TaxTotal falls back to converting NMTaxPrice.
                    this.TaxTotalToMTaxPrice(entry);
                }

                // Left alone when already marked.
                if (!this.containState(NumericState.NPrice))
                {
                    // NPrice = NTotal / Qty; NMPrice was marked at the top of this branch, so with
                    // MUnitRate 1 NPrice simply copies it.
                    this.NTotalToNPrice(entry);
                }

                // Left alone when already marked.
                if (!this.containState(NumericState.NDiscountPrice))
                {
                    // NDiscountPrice = NDiscountTotal / Qty, or a copy of NMDiscountPrice when
                    // MUnitRate is 1.
                    this.NDiscountTotalToNDiscountPrice(entry);
                }

                // Left alone when already marked.
                if (!this.containState(NumericState.NTaxPrice))
                {
                    // NTaxPrice = NTaxTotal / Qty, or a copy of a marked sibling when Tax is 0,
                    // MUnitRate is 1 or Rate is 1.
                    this.NTaxTotalToNTaxPrice(entry);
                }

                // Left alone when already marked.
                if (!this.containState(NumericState.Price))
                {
                    // Price is the home NTotal, formatted with ToTotal, divided by Qty, or NPrice
                    // itself when Rate is 1.
                    this.NTotalToPrice(entry);
                }

                // Left alone when already marked.
                if (!this.containState(NumericState.DiscountPrice))
                {
                    // DiscountPrice is the home discounted total divided by Qty, or a copy of a
                    // marked sibling.
                    this.NDiscountTotalToDiscountPrice(entry);
                }

                // Left alone when already marked.
                if (!this.containState(NumericState.TaxPrice))
                {
                    // TaxPrice = TaxTotal / Qty, or a copy of a marked sibling; gifts without a
                    // promotion flag get 0.
                    this.TaxTotalToTaxPrice(entry);
                }
            }
            else if (buyDiscountedRule == this.config.BuyBaseCalcuRule && this.IsBuyBill(entry.BillType) || saleDiscountedRule ==
                     this.config.SaleBaseCalcuRule && this.IsSaleBill(entry.BillType))
            {
                // With rule 1 the discounted prices are derived first, so the pre-discount prices
                // can reuse them through the Discount == 1 shortcuts.
                if (!this.containState(NumericState.NMDiscountPrice))
                {
                    // Derived first, so under rule 1 the discounted order price comes from
                    // NDiscountTotal / MQty unless a shortcut applies.
                    this.NDiscountTotalToNMDiscountPrice(entry);
                }

                if (!this.containState(NumericState.NMTaxPrice))
                {
                    // The tax order price comes second and can copy NMDiscountPrice when Tax is 0.
                    this.NTaxTotalToNMTaxPrice(entry);
                }

                if (!this.containState(NumericState.NMPrice))
                {
                    // With Discount 1, NMPrice copies the NMDiscountPrice marked two steps earlier
                    // instead of dividing NTotal.
                    this.NTotalToNMPrice(entry);
                }

                if (!this.containState(NumericState.MDiscountPrice))
                {
                    // Home order-unit discounted price, derived before the home list price so the
                    // Discount 1 shortcut can use it.
                    this.NDiscountTotalToMDiscountPrice(entry);
                }

                if (!this.containState(NumericState.MTaxPrice))
                {
                    // Home order-unit tax price from TaxTotal / MQty or a marked sibling.
                    this.TaxTotalToMTaxPrice(entry);
                }

                if (!this.containState(NumericState.MPrice))
                {
                    // With Discount 1, MPrice copies the MDiscountPrice set just above.
                    this.NTotalToMPrice(entry);
                }

                if (!this.containState(NumericState.NDiscountPrice))
                {
                    // Foreign base-unit discounted price, derived before NPrice for the same
                    // reason.
                    this.NDiscountTotalToNDiscountPrice(entry);
                }

                if (!this.containState(NumericState.NTaxPrice))
                {
                    // Foreign base-unit tax price from NTaxTotal / Qty or a marked sibling.
                    this.NTaxTotalToNTaxPrice(entry);
                }

                if (!this.containState(NumericState.NPrice))
                {
                    // With Discount 1, NPrice copies NDiscountPrice; with MUnitRate 1 it copies
                    // NMPrice.
                    this.NTotalToNPrice(entry);
                }

                if (!this.containState(NumericState.DiscountPrice))
                {
                    // Home base-unit discounted price from the home discounted total over Qty.
                    this.NDiscountTotalToDiscountPrice(entry);
                }

                if (!this.containState(NumericState.TaxPrice))
                {
                    // Home base-unit tax price from TaxTotal / Qty.
                    this.TaxTotalToTaxPrice(entry);
                }

                if (!this.containState(NumericState.Price))
                {
                    // The home base-unit list price comes last and can copy NPrice, MPrice or
                    // DiscountPrice when their factor is 1.
                    this.NTotalToPrice(entry);
                }
            }
            else if (buyTaxInclusiveRule == this.config.BuyBaseCalcuRule && this.IsBuyBill(entry.BillType) || saleTaxInclusiveRule ==
                     this.config.SaleBaseCalcuRule && this.IsSaleBill(entry.BillType))
            {
                // With rule 2 the order is the same as for rule 1.
                if (!this.containState(NumericState.NMDiscountPrice))
                {
                    // Under rule 2 the discounted order price also comes first, ahead of the tax
                    // order price.
                    this.NDiscountTotalToNMDiscountPrice(entry);
                }

                if (!this.containState(NumericState.NMTaxPrice))
                {
                    // Tax-inclusive foreign order price from NTaxTotal / MQty or a marked sibling.
                    this.NTaxTotalToNMTaxPrice(entry);
                }

                if (!this.containState(NumericState.NMPrice))
                {
                    // Foreign order-unit list price, able to copy NMDiscountPrice when Discount is
                    // 1.
                    this.NTotalToNMPrice(entry);
                }

                if (!this.containState(NumericState.MDiscountPrice))
                {
                    // Home order-unit discounted price.
                    this.NDiscountTotalToMDiscountPrice(entry);
                }

                if (!this.containState(NumericState.MTaxPrice))
                {
                    // Home order-unit tax price from the home tax total.
                    this.TaxTotalToMTaxPrice(entry);
                }

                if (!this.containState(NumericState.MPrice))
                {
                    // Home order-unit list price, after its discounted and tax siblings.
                    this.NTotalToMPrice(entry);
                }

                if (!this.containState(NumericState.NDiscountPrice))
                {
                    // Foreign base-unit discounted price.
                    this.NDiscountTotalToNDiscountPrice(entry);
                }

                if (!this.containState(NumericState.NTaxPrice))
                {
                    // Foreign base-unit tax price.
                    this.NTaxTotalToNTaxPrice(entry);
                }

                if (!this.containState(NumericState.NPrice))
                {
                    // Foreign base-unit list price.
                    this.NTotalToNPrice(entry);
                }

                if (!this.containState(NumericState.DiscountPrice))
                {
                    // Home base-unit discounted price.
                    this.NDiscountTotalToDiscountPrice(entry);
                }

                if (!this.containState(NumericState.TaxPrice))
                {
                    // Home base-unit tax price.
                    this.TaxTotalToTaxPrice(entry);
                }

                if (!this.containState(NumericState.Price))
                {
                    // Home base-unit list price last, as in rule 1.
                    this.NTotalToPrice(entry);
                }
            }
            else
            {
                // 采购入库单等金额单据
                if (this.isGoodsCostPriceBill(entry.BillType))
                {
                    // Goods-cost bills spread Price to every other price and ignore State, so a
                    // Price derived or entered earlier overwrites all eleven siblings.
                    this.PriceToNPrice(entry);
                    // MPrice = Price * MUnitRate.
                    this.PriceToMPrice(entry);
                    // DiscountPrice = Price * Discount.
                    this.PriceToDiscountPrice(entry);
                    // MDiscountPrice = MPrice * Discount, using the MPrice just set.
                    this.MPriceToMDiscountPrice(entry);
                    // NMPrice converted from MPrice.
                    this.MPriceToNMPrice(entry);
                    // TaxPrice from DiscountPrice by the tax rate.
                    this.DiscountPriceToTaxPrice(entry);
                    // NDiscountPrice converted from DiscountPrice.
                    this.DiscountPriceToNDiscountPrice(entry);
                    // NMDiscountPrice converted from MDiscountPrice.
                    this.MDiscountPriceToNMDiscountPrice(entry);
                    // MTaxPrice from MDiscountPrice by the tax rate, or converted from NMTaxPrice
                    // when PriceStyle is 2.
                    this.MDiscountPriceToMTaxPrice(entry);
                    // NMTaxPrice converted from MTaxPrice.
                    this.MTaxPriceToNMTaxPrice(entry);
                    // NTaxPrice converted from TaxPrice, the last price to be set.
                    this.TaxPriceToNTaxPrice(entry);
                }
                else
                {
                    // Bills matching no rule and not on the goods-cost path follow the rule 0
                    // order.
                    if (!this.containState(NumericState.NMPrice))
                    {
                        // Foreign order-unit list price from NTotal / MQty or a marked sibling.
                        this.NTotalToNMPrice(entry);
                    }

                    if (!this.containState(NumericState.NMDiscountPrice))
                    {
                        // Foreign order-unit discounted price, able to copy NMPrice when Discount
                        // is 1.
                        this.NDiscountTotalToNMDiscountPrice(entry);
                    }

                    if (!this.containState(NumericState.NMTaxPrice))
                    {
                        // Foreign order-unit tax price.
                        this.NTaxTotalToNMTaxPrice(entry);
                    }

                    if (!this.containState(NumericState.MPrice))
                    {
                        // Home order-unit list price.
                        this.NTotalToMPrice(entry);
                    }

                    if (!this.containState(NumericState.MDiscountPrice))
                    {
                        // Home order-unit discounted price.
                        this.NDiscountTotalToMDiscountPrice(entry);
                    }

                    if (!this.containState(NumericState.MTaxPrice))
                    {
                        // Home order-unit tax price.
                        this.TaxTotalToMTaxPrice(entry);
                    }

                    if (!this.containState(NumericState.NPrice))
                    {
                        // Foreign base-unit list price.
                        this.NTotalToNPrice(entry);
                    }

                    if (!this.containState(NumericState.NDiscountPrice))
                    {
                        // Foreign base-unit discounted price.
                        this.NDiscountTotalToNDiscountPrice(entry);
                    }

                    if (!this.containState(NumericState.NTaxPrice))
                    {
                        // Foreign base-unit tax price.
                        this.NTaxTotalToNTaxPrice(entry);
                    }

                    if (!this.containState(NumericState.Price))
                    {
                        // Home base-unit list price.
                        this.NTotalToPrice(entry);
                    }

                    if (!this.containState(NumericState.DiscountPrice))
                    {
                        // Home base-unit discounted price.
                        this.NDiscountTotalToDiscountPrice(entry);
                    }

                    if (!this.containState(NumericState.TaxPrice))
                    {
                        // Home base-unit tax price.
                        this.TaxTotalToTaxPrice(entry);
                    }
                }


            }
        }

        /// <summary>
        /// 根据总金额重新计算单据价格
        /// </summary>
        /// <param name="entry"></param>
        public void AllTotalToPriceToTest(IBillCalculatorEntity entry)
        {
            // This derives the same twelve prices as AllTotalToPrice, but in home-to-order order
            // and without the buy/sale rule branches.
            if (!this.containState(NumericState.Price))
            {
                // Price is divided out first here, so with Rate 1 it has no marked NPrice to copy
                // unless the handler set one.
                this.NTotalToPrice(entry);
            }

            if (!this.containState(NumericState.DiscountPrice))
            {
                // Home base-unit discounted price from the home discounted total over Qty.
                this.NDiscountTotalToDiscountPrice(entry);
            }

            if (!this.containState(NumericState.TaxPrice))
            {
                // Home base-unit tax price from TaxTotal / Qty.
                this.TaxTotalToTaxPrice(entry);
            }

            if (!this.containState(NumericState.NPrice))
            {
                // With Rate 1, NPrice can copy the Price marked two steps earlier.
                this.NTotalToNPrice(entry);
            }

            if (!this.containState(NumericState.NDiscountPrice))
            {
                // Foreign base-unit discounted price, able to copy DiscountPrice when Rate is 1.
                this.NDiscountTotalToNDiscountPrice(entry);
            }

            if (!this.containState(NumericState.NTaxPrice))
            {
                // Foreign base-unit tax price, able to copy TaxPrice when Rate is 1.
                this.NTaxTotalToNTaxPrice(entry);
            }

            if (!this.containState(NumericState.MPrice))
            {
                // With MUnitRate 1, MPrice copies the marked Price.
                this.NTotalToMPrice(entry);
            }

            if (!this.containState(NumericState.MDiscountPrice))
            {
                // Home order-unit discounted price, able to copy DiscountPrice when MUnitRate is
                // 1.
                this.NDiscountTotalToMDiscountPrice(entry);
            }

            if (!this.containState(NumericState.MTaxPrice))
            {
                // Home order-unit tax price, able to copy TaxPrice when MUnitRate is 1.
                this.TaxTotalToMTaxPrice(entry);
            }

            if (!this.containState(NumericState.NMPrice))
            {
                // Foreign order-unit prices come last and can copy the base-unit or home values
                // set above.
                this.NTotalToNMPrice(entry);
            }

            if (!this.containState(NumericState.NMDiscountPrice))
            {
                // Foreign order-unit discounted price.
                this.NDiscountTotalToNMDiscountPrice(entry);
            }

            if (!this.containState(NumericState.NMTaxPrice))
            {
                // Foreign order-unit tax price.
                this.NTaxTotalToNMTaxPrice(entry);
            }
        } // public void AllTotalToPriceToTest(IBillCalculatorEntity entry)

        /// <summary>
        /// 计算所有折后价格
        /// </summary>
        /// <param name="entry"></param>
        public void CalculateAllDiscountPrice(IBillCalculatorEntity entry)
        {
            // Totals are preferred only when both the foreign discounted total and the order
            // quantity exist.
            if (entry.NDiscountTotal.HasValue)
            {
                if (entry.MQty.HasValue)
                {
                    if (!this.containState(NumericState.NMDiscountPrice))
                    {
                        // NMDiscountPrice = NDiscountTotal / MQty unless a marked sibling is
                        // copied; DiscountChange has NMPrice marked, so Discount 1 copies it.
                        this.NDiscountTotalToNMDiscountPrice(entry);
                    }

                    if (!this.containState(NumericState.NDiscountPrice))
                    {
                        // NDiscountPrice = NDiscountTotal / Qty; returns without change when Qty
                        // is null or zero.
                        this.NDiscountTotalToNDiscountPrice(entry);
                    }

                    if (!this.containState(NumericState.DiscountPrice))
                    {
                        // Home base-unit discounted price from the formatted home discounted total
                        // over Qty.
                        this.NDiscountTotalToDiscountPrice(entry);
                    }

                    if (!this.containState(NumericState.MDiscountPrice))
                    {
                        // Home order-unit discounted price from the formatted home discounted
                        // total over MQty.
                        this.NDiscountTotalToMDiscountPrice(entry);
                    }

                    // Keeps the price-based fallback below from overwriting the total-based
                    // prices.
                    return;
                }
            }

            // Without usable totals, discounted prices are scaled from the list prices by
            // Discount.
            if (entry.NMPrice.HasValue)
            {
                if (!this.containState(NumericState.NMDiscountPrice))
                {
                    // NMDiscountPrice = NMPrice * Discount, for example 120 * 0.8 = 96.
                    this.NMPriceToNMDiscountPrice(entry);
                }

                if (!this.containState(NumericState.NDiscountPrice))
                {
                    // NDiscountPrice = NPrice * Discount; NPrice itself is not recomputed here.
                    this.NPriceToNDiscountPrice(entry);
                }

                if (!this.containState(NumericState.MDiscountPrice))
                {
                    // Home order-unit discounted price converted from the one just set.
                    this.NMDiscountPriceToMDiscountPrice(entry);
                }

                if (!this.containState(NumericState.DiscountPrice))
                {
                    // Home base-unit discounted price converted from NDiscountPrice.
                    this.NDiscountPriceToDiscountPrice(entry);
                }
            }
        }// public void CalculateAllDiscountPrice(IBillCalculatorEntity entry)

        /// <summary>
        /// 计算所有含税价格
        /// </summary>
        /// <param name="entry"></param>
        public void CalculateAllTaxPrice(IBillCalculatorEntity entry)
        {
            // Tax-inclusive totals are preferred only when both NTaxTotal and the order quantity
            // exist.
            if (entry.NTaxTotal.HasValue)
            {
                if (entry.MQty.HasValue)
                {
                    if (!this.containState(NumericState.NTaxPrice))
                    {
                        // NTaxPrice = NTaxTotal / Qty; a null or zero NTaxTotal falls back to
                        // NDiscountPrice * (1 + Tax/100).
                        this.NTaxTotalToNTaxPrice(entry);
                    }

                    if (!this.containState(NumericState.NMTaxPrice))
                    {
                        // NMTaxPrice = NTaxTotal / MQty, with the same fallback to the discounted
                        // order price.
                        this.NTaxTotalToNMTaxPrice(entry);
                    }

                    if (!this.containState(NumericState.MTaxPrice))
                    {
                        // Home order-unit tax price from TaxTotal / MQty.
                        this.TaxTotalToMTaxPrice(entry);
                    }

                    if (!this.containState(NumericState.TaxPrice))
                    {
                        // Home base-unit tax price from TaxTotal / Qty.
                        this.TaxTotalToTaxPrice(entry);
                    }

                    // Keeps the price-based fallback below from overwriting the total-based tax
                    // prices.
                    return;
                }
            }

            // Without usable totals, tax prices follow the discounted prices by the tax rate.
            if (entry.NMDiscountPrice.HasValue)
            {
                if (!this.containState(NumericState.NMTaxPrice))
                {
                    // NMTaxPrice = NMDiscountPrice * (1 + Tax/100), for example 96 * 1.13 =
                    // 108.48.
                    this.NMDiscountPriceToNMTaxPrice(entry);
                }

                if (!this.containState(NumericState.NTaxPrice))
                {
                    // NTaxPrice = NDiscountPrice * (1 + Tax/100).
                    this.NDiscountPriceToNTaxPrice(entry);
                }

                if (!this.containState(NumericState.MTaxPrice))
                {
                    // Home order-unit tax price converted from NMTaxPrice.
                    this.NMTaxPriceToMTaxPrice(entry);
                }

                if (!this.containState(NumericState.TaxPrice))
                {
                    // Home base-unit tax price converted from NTaxPrice.
                    this.NTaxPriceToTaxPrice(entry);
                }
            }
        }// public void CalculateAllTaxPrice(IBillCalculatorEntity entry)

        /// <summary>
        /// 清空价格相关参数
        /// </summary>
        /// <param name="entry"></param>
        public void ClearPrice(IBillCalculatorEntity entry)
        {
            // All twelve prices are nulled; State is not changed here.
            entry.NMPrice    = null;
            entry.MPrice     = null;
            entry.NPrice     = null;
            entry.Price      = null;
            entry.NMDiscountPrice    = null;
            entry.MDiscountPrice     = null;
            entry.DiscountPrice      = null;
            entry.NDiscountPrice     = null;
            entry.NMTaxPrice         = null;
            entry.MTaxPrice          = null;
            entry.NTaxPrice          = null;
            entry.TaxPrice           = null;
        }// public void ClearPrice(IBillCalculatorEntity entry)
         
        /// <summary>
        /// 重设数量参数
        /// </summary>
        /// <param name="entry"></param>
        public void ClearQty(IBillCalculatorEntity entry)
        {
            // Only the three main quantities are nulled; MinMQty, MaxMQty and the float bounds
            // keep their values.
            entry.Qty = null;
            entry.MQty = null;
            entry.FloatQty     = null;
        }// public void ClearQty(IBillCalculatorEntity entry)
         
        /// <summary>
        /// 清理金额
        /// </summary>
        /// <param name="entry"></param>
        public void ClearTotal(IBillCalculatorEntity entry)
        {
            // The eight main totals and tax amounts are nulled; the Max and Min range values are
            // left as they were.
            entry.NTotal = null;
            entry.NDiscountTotal = null;
            entry.Total = null;
            entry.DiscountTotal = null;
            entry.NTaxTotal = null;
            entry.TaxTotal = null;
            entry.TaxMoney = null;
            entry.NTaxMoney = null;
        }// public void ClearTotal(IBillCalculatorEntity entry)
         
        /// <summary>
        /// 汇率改变
        /// </summary>
        /// <param name="entry"></param>
        public void CurrencyChange(IBillCalculatorEntity entry)
        {
            // State is cleared so that AllTotalToPrice-style derivations recompute every home
            // price at the new rate.
            this.State = NumericState.None;
            // Refreshes entry.Rate from the configured currency; the Rate == 1 shortcuts in the
            // price derivations read it.
            this.InitializeEntry(entry);
            // With a foreign total, home totals and prices are rebuilt from the foreign totals;
            // otherwise the home prices are converted one by one from the foreign prices.
            if (entry.NTotal != null)
            {
                // Foreign prices stay as they are when the rate changes, so they are marked fixed
                // and only the home values are converted.
                this.State |= NumericState.NPrice;
                this.State |= NumericState.NMPrice;
                this.State |= NumericState.NMDiscountPrice;
                this.State |= NumericState.NDiscountPrice;
                this.State |= NumericState.NMTaxPrice;
                this.State |= NumericState.NTaxPrice;

                // Home pre-discount totals at the new rate.
                this.NTotalToTotal(entry);

                // Home discounted totals at the new rate.
                this.NDiscountTotalToDiscountTotal(entry);

                // Home tax totals at the new rate.
                this.NTaxTotalToTaxTotal(entry);

                // Only home tax money is recomputed; the foreign amounts do not depend on the
                // rate.
                this.TaxMoney(entry);

                // Home base-unit list price from the formatted home NTotal over Qty, or a copy of
                // NPrice when the new rate is 1.
                this.NTotalToPrice(entry);

                // Home order-unit list price from the home NTotal over MQty.
                this.NTotalToMPrice(entry);

                // Home order-unit discounted price from the home discounted total.
                this.NDiscountTotalToMDiscountPrice(entry);

                // Home base-unit discounted price from the home discounted total.
                this.NDiscountTotalToDiscountPrice(entry);

                // Home order-unit tax price from the new TaxTotal.
                this.TaxTotalToMTaxPrice(entry);

                // Home base-unit tax price from the new TaxTotal.
                this.TaxTotalToTaxPrice(entry);
            }
            else
            {
                // Without totals, each home price is converted from its foreign counterpart at the
                // new rate.
                this.NMPriceToMPrice(entry);

                // Home base-unit list price from NPrice.
                this.NPriceToPrice(entry);

                // Home order-unit discounted price from NMDiscountPrice.
                this.NMDiscountPriceToMDiscountPrice(entry);

                // Home base-unit discounted price from NDiscountPrice.
                this.NDiscountPriceToDiscountPrice(entry);

                // Home order-unit tax price from NMTaxPrice.
                this.NMTaxPriceToMTaxPrice(entry);

                // Home base-unit tax price from NTaxPrice.
                this.NTaxPriceToTaxPrice(entry);
            }

            //当金额需要进行取舍时，最后还需要进行一次格式化
            if (this.config.Rounding)
            {
                this.FormatPrice(entry);

                this.FormatTotal(entry);

                this.FormatQty(entry);

                this.FormatDiscount(entry);
            }
        }// public void CurrencyChange(IBillCalculatorEntity entry)

        /// <summary>
        /// 优惠改变，重新计算单据价格 折后单价,折后原币单价,折后本位币单价,折后本位币含税单价,折后原币含税单价,折后单价,折后含税单价,
        /// 无税价,本位币含税单价,本位币单价，明细的折后金额.
        /// </summary>
        /// <param name="entry"></param>
        public void DiscountChange(IBillCalculatorEntity entry)
        {
            // NMPrice is kept as the anchor: changing the discount moves the discounted and tax
            // prices, not the list price.
            this.State = NumericState.NMPrice;
            // Runs after State is set, so InitializeEntry sees only the NMPrice bit when deciding
            // which quantity to fill.
            this.InitializeEntry(entry);
            // Only NTotal is needed; the discounted and tax totals follow from it and the new
            // discount.
            if (entry.NTotal.HasValue)
            {
                // NDiscountTotal = NTotal * Discount, for example 500 * 0.8 = 400.
                this.NTotalToNDiscountTotal(entry);

                // Foreign tax totals follow the new discounted totals.
                this.NDiscountTotalToNTaxTotal(entry);

                // Home discounted totals converted from the foreign ones.
                this.NDiscountTotalToDiscountTotal(entry);

                // Home tax totals converted from the foreign tax totals.
                this.NTaxTotalToTaxTotal(entry);

                // Foreign tax money from the foreign totals.
                this.NTaxMoney(entry);

                // Home tax money from the home totals.
                this.TaxMoney(entry);
            }

            // Discounted prices are derived before tax prices because the tax price fallback reads
            // NMDiscountPrice.
            this.CalculateAllDiscountPrice(entry);

            // Tax prices are derived after the discounted prices, which their price-based fallback
            // multiplies.
            this.CalculateAllTaxPrice(entry);

            //当金额需要进行取舍时，最后还需要进行一次格式化
            if (this.config.Rounding)
            {
                this.FormatPrice(entry);

                this.FormatTotal(entry);

                this.FormatQty(entry);

                this.FormatDiscount(entry);
            }

            this.SetAssistantUnit(entry);
        }

        /// <summary>
        /// 折后单价改变重新计算单据 明细前价格.
        /// </summary>
        /// <param name="entry"></param>
        public void DiscountPriceChange(IBillCalculatorEntity entry)
        {
            // Defaults are applied before the null check, so they are set even when the line is
            // then cleared.
            this.InitializeEntry(entry);

            // An empty discounted price empties all prices and totals; quantities and discount are
            // kept.
            if (!entry.DiscountPrice.HasValue)
            {
                // Nulls all twelve prices.
                this.ClearPrice(entry);

                // Nulls the main totals and tax amounts.
                this.ClearTotal(entry);
            }
            else
            {
                // A present price recalculates the whole line through the handler for the home
                // base-unit discounted price.
                this.AllDiscountPriceChange(entry);
            }

            this.SetAssistantUnit(entry);
        }

        /// <summary>
        /// 折后金额 = 折后单价 * 数量
        /// </summary>
        /// <param name="entry"></param>
        public void DiscountPriceToDiscountTotal(IBillCalculatorEntity entry)
        {
            // Null when either factor is null, through lifted decimal arithmetic.
            entry.DiscountTotal = entry.DiscountPrice * entry.Qty;
            
            if (!this.config.Rounding)
            {
                entry.DiscountTotal = entry.DiscountTotal.ToTotal();
            }
        }// public void DiscountPriceToDiscountTotal(IBillCalculatorEntity entry)
         
        /// <summary>
        /// 将本位币计算为原币
        /// </summary>
        /// <param name="money"></param>
        private decimal? getOriginalMoney(decimal? money)
        {
            // A null amount is returned unchanged.
            if (money == null)
            {
                return money;
            }

            var currency = this.config.Currency;
            // No currency, or a currency whose CID is zero or less, leaves the amount as it is.
            if (currency == null || currency.CID <= 0)
            {
                return money;
            }

            // BasisType 0 means the stored rate is home units per foreign unit, so home-to-foreign
            // divides; any other BasisType multiplies. Example with BasisType 0 and Rate 6.5: 65
            // home becomes 10 foreign.
            return currency.BasisType == 0 ? money / currency.Rate : money * currency.Rate;
        }

        /// <summary>
        /// 将原币计算为本位币
        /// </summary>
        /// <param name="money"></param>
        private decimal? getStandardMoney(decimal? money)
        {
            // A null amount is returned unchanged.
            if (money == null)
            {
                return money;
            }

            var currency = this.config.Currency;
            // Unlike getOriginalMoney, CID is not checked here, so a currency with CID <= 0 still
            // has its rate applied when going to home currency.
            if (currency == null)
            {
                return money;
            }

            // BasisType 1 divides and every other value multiplies, the mirror of
            // getOriginalMoney. Example with BasisType 0 and Rate 6.5: 10 foreign becomes 65 home.
            return currency.BasisType == 1 ? money / currency.Rate : money * currency.Rate;
        }

        /// <summary>
        /// 函数 更新折后单价（含）
        /// </summary>
        /// <param name="entry"></param>
        public void DiscountPriceToMDiscountPrice(IBillCalculatorEntity entry)
        {
            // The bit is set before the value, so it is marked even when the product is null.
            this.State |= NumericState.MDiscountPrice;

            // MDiscountPrice = DiscountPrice * MUnitRate, for example 9 * 12 = 108 per order unit.
            entry.MDiscountPrice = entry.DiscountPrice * entry.MUnitRate;

            if (!this.config.Rounding)
            {
                entry.MDiscountPrice = entry.MDiscountPrice.ToPrice();
            }
        }// public void DiscountPriceToMDiscountPrice(IBillCalculatorEntity entry)
         
        /// <summary>
        /// 函数 更新折后单价（无）
        /// </summary>
        /// <param name="entry"></param>
        public void DiscountPriceToNDiscountPrice(IBillCalculatorEntity entry)
        {
            this.State |= NumericState.NDiscountPrice;

            // NDiscountPrice = getOriginalMoney(DiscountPrice), for example 65 home at BasisType 0
            // and Rate 6.5 gives 10.
            entry.NDiscountPrice = this.getOriginalMoney(entry.DiscountPrice);

            if (!this.config.Rounding)
            {
                entry.NDiscountPrice = entry.NDiscountPrice.ToPrice();
            }
        }// public void DiscountPriceToNDiscountPrice(IBillCalculatorEntity entry)
         
        /// <summary>
        /// 函数 更新价格（折前无）
        /// </summary>
        /// <param name="entry"></param>
        public void DiscountPriceToPrice(IBillCalculatorEntity entry)
        {
            // Marked before computing, so it is set on the zero-discount path too.
            this.State |= NumericState.Price;

            // A null or zero discount gives Price 0 instead of dividing by zero.
            if (DecimalExtensions.IsNullOrZero(entry.Discount))
            {
                entry.Price = 0;
            }
            else
            {
                // Price = DiscountPrice / Discount, for example 9 / 0.9 = 10.
                entry.Price = entry.DiscountPrice / entry.Discount;
                if (!this.config.Rounding)
                {
                    entry.Price = entry.Price.ToPrice();
                }
            }
        }// public void DiscountPriceToPrice(IBillCalculatorEntity entry)
         
        /// <summary>
        /// 函数 更新折后单价（含）
        /// </summary>
        /// <param name="entry"></param>
        public void DiscountPriceToTaxPrice(IBillCalculatorEntity entry)
        {
            const int taxMoneyNumber = 1;
            const int percentThan = 100;

            this.State |= NumericState.TaxPrice;

            // TaxPrice = DiscountPrice * (1 + Tax/100), for example 10 * 1.13 = 11.3; a null Tax
            // makes it null.
            entry.TaxPrice = entry.DiscountPrice * (taxMoneyNumber + (entry.Tax / percentThan));
            if (!this.config.Rounding)
            {
                entry.TaxPrice = entry.TaxPrice.ToPrice();
            }
        }// public void DiscountPriceToTaxPrice(IBillCalculatorEntity entry)

        /// <summary>
        /// 折后单总金额价改变重新计算单据 折后总金额,原币折后金额,折后本位币金额
        /// 明细价格,含税总金额,本位币折后计税金额,原币折后金额,原币折后计税金额.
        /// </summary>
        /// <param name="entry"></param>
        public void DiscountTotalChange(IBillCalculatorEntity entry)
        {
            // Defaults are applied before the null check, as in the other change wrappers.
            this.InitializeEntry(entry);

            // An empty discounted total empties all prices and totals.
            if (!entry.DiscountTotal.HasValue)
            {
                // Nulls all twelve prices.
                this.ClearPrice(entry);

                // Nulls the main totals and tax amounts.
                this.ClearTotal(entry);
            }
            else
            {
                // A present total recalculates the line through the home discounted-total handler.
                this.AllDiscountTotalChange(entry);
            }

            this.SetAssistantUnit(entry);
        }

        /// <summary>
        /// 函数，根据折后金额换算订单数量 参数.
        /// </summary>
        /// <param name="entry"></param>
        public void DiscountTotalToMQty(IBillCalculatorEntity entry)
        {
            // Returns without touching MQty when MDiscountPrice is null or zero.
            if (DecimalExtensions.IsNullOrZero(entry.MDiscountPrice))
            {
                return;
            }

            // MQty = DiscountTotal / MDiscountPrice, for example 1080 / 108 = 10.
            entry.MQty = entry.DiscountTotal / entry.MDiscountPrice;

            if (!this.config.Rounding)
            {
                entry.MQty = entry.MQty.ToQty();
            }
        }

        /// <summary>
        /// 函数 更新折后金额（无）
        /// </summary>
        /// <param name="entry"></param>
        public void DiscountTotalToNDiscountTotal(IBillCalculatorEntity entry)
        {
            // Only the main total is converted; the Max and Min discounted totals are left as they
            // are.
            entry.NDiscountTotal = this.getOriginalMoney(entry.DiscountTotal);
            if (!this.config.Rounding)
            {
                entry.NDiscountTotal = entry.NDiscountTotal.ToTotal();
            }
        }// public void DiscountTotalToNDiscountTotal(IBillCalculatorEntity entry)

        /// <summary>
        /// 函数 用于更新折后税价含
        /// </summary>
        /// <param name="entry"></param>
        public void DiscountTotalToTaxTotal(IBillCalculatorEntity entry)
        {
            const int taxMoneyNumber = 1;
            const int percentThan = 100;

            // PriceStyle 2 takes the home tax total from the foreign tax total when it exists.
            // InitializeEntry always resets PriceStyle to 0, so after initialization this path is
            // not taken.
            if (entry.PriceStyle == 2)
            {
                // With PriceStyle 2 and an existing foreign tax total, the home tax total is taken
                // by conversion instead.
                if (entry.NTaxTotal.HasValue)
                {
                    // Converts the main and range tax totals with getStandardMoney.
                    this.NTaxTotalToTaxTotal(entry);

                    return;
                }
            }

            // TaxTotal = DiscountTotal * (1 + Tax/100), for example 90 * 1.13 = 101.7.
            entry.TaxTotal = entry.DiscountTotal * (taxMoneyNumber + (entry.Tax / percentThan));
            if (!this.config.Rounding)
            {
                entry.TaxTotal = entry.TaxTotal.ToTotal();
            }
        }// public void DiscountTotalToTaxTotal(IBillCalculatorEntity entry)

        /// <summary>
        /// 函数 更新总金额
        /// </summary>
        /// <param name="entry"></param>
        public void DiscountTotalToTotal(IBillCalculatorEntity entry)
        {
            // A null or zero Discount sets Total to 0 instead of dividing.
            if (DecimalExtensions.IsNullOrZero(entry.Discount))
            {
                entry.Total = 0;
            }
            else
            {
                // Total = DiscountTotal / Discount, for example 90 / 0.9 = 100; only the main
                // total is set.
                entry.Total = entry.DiscountTotal / entry.Discount;
                if (!this.config.Rounding)
                {
                    entry.Total = entry.Total.ToTotal();
                }
            }
        }// public void DiscountTotalToTotal(IBillCalculatorEntity entry)
         
        /// <summary>
        /// 浮动改变重新计算单据 浮动数量,订单数量,数量,浮动比例.
        /// </summary>
        /// <param name="entry"></param>
        public void FloatQtyChange(IBillCalculatorEntity entry)
        {
            // An empty float quantity changes nothing and skips the final formatting.
            if (!entry.FloatQty.HasValue)
            {
                return;
            }

            // A float quantity of 0 clears the float unit rate. With no Qty, Qty is rebuilt from
            // the float quantity. Otherwise the rate is recalculated, for example Qty 24 /
            // FloatQty 2 gives 12.
            if (entry.FloatQty == 0)
            {
                // FloatUnitRate is zeroed and Qty is left as it was.
                entry.FloatUnitRate = 0;
            }
            else if (DecimalExtensions.IsNullOrZero(entry.Qty))
            {
                // Qty = FloatQty * FloatUnitRate, or FloatQty itself when the rate is missing,
                // zero or 1.
                this.FloatQtyToQty(entry);

                // QtyChange resets State to Qty and recalculates the whole line from the rebuilt
                // quantity, including its own formatting.
                this.QtyChange(entry);
            }
            else
            {
                // The new rate is the quotient passed through ToTranslateRate; a null Qty cannot
                // reach here because of the branch above.
                entry.FloatUnitRate = (entry.Qty / entry.FloatQty).ToTranslateRate();
            }

            //当金额需要进行取舍时，最后还需要进行一次格式化
            if (this.config.Rounding)
            {
                this.FormatPrice(entry);

                this.FormatTotal(entry);

                this.FormatQty(entry);

                this.FormatDiscount(entry);
            }

            this.SetAssistantUnit(entry);
        }

        /// <summary>
        /// 根据换算率计算数量，一般情况用于单号选择（浮动数量、浮动单位、浮动换算率优先）
        /// </summary>
        /// <param name="entry"></param>
        public void FloatQtyToQty(IBillCalculatorEntity entry)
        {
            // A missing or zero rate or quantity leaves Qty equal to FloatQty, which may be null
            // or 0.
            if (DecimalExtensions.IsNullOrZero(entry.FloatUnitRate) || DecimalExtensions.IsNullOrZero(entry.FloatQty))
            {
                entry.Qty = entry.FloatQty;
                return;
            }

            // A rate of 1 copies FloatQty without formatting.
            if (entry.FloatUnitRate == 1)
            {
                entry.Qty = entry.FloatQty;
                return;
            }

            // Qty = FloatQty * FloatUnitRate, for example 2 * 12 = 24.
            entry.Qty = entry.FloatQty * entry.FloatUnitRate;
            
            if (!this.config.Rounding)
            {
                entry.Qty = entry.Qty.ToQty();
            }
        }

        /// <summary>
        /// 浮动单位改变重新计算单据.
        /// </summary>
        /// <param name="entry"></param>
        public void FloatUnitRateChange(IBillCalculatorEntity entry)
        {
            // With no rate or no quantity, FloatQty is set to 0 and not null.
            if (DecimalExtensions.IsNullOrZero(entry.FloatUnitRate) || DecimalExtensions.IsNullOrZero(entry.Qty))
            {
                entry.FloatQty = 0;
                return;
            }

            if (entry.FloatUnitRate == 1)
            {
                // A rate of 1 copies Qty without formatting.
                entry.FloatQty = entry.Qty;
                return;
            }

            // FloatQty = Qty / FloatUnitRate, for example 24 / 12 = 2.
            entry.FloatQty = entry.Qty / entry.FloatUnitRate;
            if (!this.config.Rounding)
            {
                entry.FloatQty = entry.FloatQty.ToQty();
            }
        }

        /// <summary>
        /// 函数 格式化折扣
        /// </summary>
        /// <param name="entry"></param>
        public void FormatDiscount(IBillCalculatorEntity entry)
        {
            // Applies ToDiscount without checking config.Rounding; the callers in this class guard
            // it.
            entry.Discount = entry.Discount.ToDiscount();
        }

        /// <summary>
        /// 格式化价格
        /// </summary>
        /// <param name="entry"></param>
        public void FormatPrice(IBillCalculatorEntity entry)
        {
            // Formats all twelve prices; callers in this class call it only when config.Rounding
            // is on.
            entry.NMPrice = entry.NMPrice.ToPrice();
            entry.MPrice = entry.MPrice.ToPrice();
            entry.NPrice = entry.NPrice.ToPrice();
            entry.Price = entry.Price.ToPrice();
            entry.NMDiscountPrice = entry.NMDiscountPrice.ToPrice();
            entry.MDiscountPrice = entry.MDiscountPrice.ToPrice();
            entry.DiscountPrice = entry.DiscountPrice.ToPrice();
            entry.NDiscountPrice = entry.NDiscountPrice.ToPrice();
            entry.NMTaxPrice = entry.NMTaxPrice.ToPrice();
            entry.MTaxPrice =entry.MTaxPrice.ToPrice();
            entry.NTaxPrice = entry.NTaxPrice.ToPrice();
            entry.TaxPrice = entry.TaxPrice.ToPrice();
        }

        /// <summary>
        /// 格式化数量
        /// </summary>
        /// <param name="entry"></param>
        public void FormatQty(IBillCalculatorEntity entry)
        {
            // Only the three main quantities are formatted; MaxFloatQty and MinFloatQty are not.
            entry.Qty = entry.Qty.ToQty();
            entry.MQty = entry.MQty.ToQty();
            entry.FloatQty = entry.FloatQty.ToQty();
        }

        /// <summary>
        /// 格式化金额
        /// </summary>
        /// <param name="entry"></param>
        public void FormatTotal(IBillCalculatorEntity entry)
        {
            // Only the eight main totals and tax amounts are formatted; range totals keep the
            // values the steps left.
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
        /// 函数 初始化一些参数默认值
        /// </summary>
        /// <param name="entry"></param>
        public void InitializeEntry(IBillCalculatorEntity entry)
        {
            {
                // Read once from config; this inner block only sets entry.Rate.
                var currency = this.config.Currency;
                // Entry.Rate always mirrors the configured rate, and is 1 when no currency is
                // configured. The Rate == 1 shortcuts depend on it.
                entry.Rate = currency == null ? 1 : currency.Rate;
            }

            // Any value the user entered, including 0, is kept; only null is replaced.
            if (entry.Discount == null)
            {
                // Falls back to the configured discount, then to 1, which means no discount.
                entry.Discount = this.config.Discount ?? 1;
            }

            // Tax and MUnitRate default to 0 and 1, so later multiplications are not nulled by
            // these fields.
            entry.Tax = entry.Tax == null ? this.config.Tax ?? 0 : entry.Tax;
            // A missing MUnitRate is treated as 1, so base and order quantities are equal.
            entry.MUnitRate = entry.MUnitRate ?? 1;
            // Whichever of Qty and MQty is missing or zero is filled from the other, unless the
            // State marks that quantity as the one being edited.
            if (entry.MQty != null)
            {
                // Qty is filled only when it is null or zero and MQty exists.
                if (DecimalExtensions.IsNullOrZero(entry.Qty))
                {
                    // State Qty means Qty itself is being edited, so a zero Qty is not replaced
                    // from MQty.
                    if (!this.containState(NumericState.Qty))
                    {
                        // Qty = MQty * MUnitRate.
                        this.MQtyToQty(entry);
                    }
                }
            }

            // MQty is filled only when it is null or zero and Qty exists; this runs after the Qty
            // fill above, so it sees any Qty just set.
            if (entry.Qty != null)
            {
                // A null or zero order quantity is treated as missing.
                if (DecimalExtensions.IsNullOrZero(entry.MQty))
                {
                    // State MQty means the order quantity is being edited, so a zero MQty is kept.
                    if (!this.containState(NumericState.MQty))
                    {
                        // MQty = Qty / MUnitRate.
                        this.QtyToMQty(entry);
                    }
                }
            }

            // 设置参数联动方式
            entry.PriceStyle = 0;
        }

        /// <summary>
        /// 函数 根据本位币折后单价，重新计算折后本位币单价（不含）
        /// </summary>
        /// <param name="entry"></param>
        public void MDiscountPriceToDiscountPrice(IBillCalculatorEntity entry)
        {
            // Marked before the zero check, so it is set even when the price is forced to 0.
            this.State |= NumericState.DiscountPrice;
            // A null or zero rate gives DiscountPrice 0 instead of dividing.
            if (DecimalExtensions.IsNullOrZero(entry.MUnitRate))
            {
                entry.DiscountPrice = 0;
                return;
            }

            // DiscountPrice = MDiscountPrice / MUnitRate, for example 108 / 12 = 9.
            entry.DiscountPrice = entry.MDiscountPrice / entry.MUnitRate;
            if (!this.config.Rounding)
            {
                entry.DiscountPrice = entry.DiscountPrice.ToPrice();
            }
        }

        /// <summary>
        /// 本位币折后单价改变时，更新本位币价格
        /// </summary>
        /// <param name="entry"></param>
        public void MDiscountPriceToMPrice(IBillCalculatorEntity entry)
        {
            // Marked before the zero check, so the 0 result is also protected.
            this.State |= NumericState.MPrice;
            if (DecimalExtensions.IsNullOrZero(entry.Discount))
            {
                entry.MPrice = 0;

                return;
            }

            // MPrice = MDiscountPrice / Discount, for example 108 / 0.9 = 120.
            entry.MPrice = entry.MDiscountPrice / entry.Discount;
            if (!this.config.Rounding)
            {
                entry.MPrice = entry.MPrice.ToPrice();
            }
        }

        /// <summary>
        /// 本位币折后单价改变重新计算单据 本位币含税单价,原币折后单价,折后本位币单价,本位币单价,原币折后含税单价，折后含税单价 ,无税价,明细的折后金额.
        /// </summary>
        /// <param name="entry"></param>
        public void MDiscountPriceToMTaxPrice(IBillCalculatorEntity entry)
        {
            const int taxMoneyNumber = 1;
            const int percentThan = 100;

            this.State |= NumericState.MTaxPrice;
            // PriceStyle 2 converts the foreign tax price instead of applying the tax rate.
            if (entry.PriceStyle == 2)
            {
                // MTaxPrice = getStandardMoney(NMTaxPrice), which does not check the currency CID.
                entry.MTaxPrice = this.getStandardMoney(entry.NMTaxPrice);
                if (!this.config.Rounding)
                {
                    entry.MTaxPrice = entry.MTaxPrice.ToPrice();
                }

                return;
            }

            // MTaxPrice = MDiscountPrice * (1 + Tax/100), for example 108 * 1.13 = 122.04.
            entry.MTaxPrice = entry.MDiscountPrice * (taxMoneyNumber + (entry.Tax / percentThan));
            if (!this.config.Rounding)
            {
                entry.MTaxPrice = entry.MTaxPrice.ToPrice();
            }
        }// public void MDiscountPriceToMTaxPrice(IBillCalculatorEntity entry)

        /// <summary>
        /// 更新原币折后单价（含）
        /// </summary>
        /// <param name="entry"></param>
        public void MDiscountPriceToNMDiscountPrice(IBillCalculatorEntity entry)
        {
            this.State |= NumericState.NMDiscountPrice;

            // NMDiscountPrice = getOriginalMoney(MDiscountPrice); a null MDiscountPrice gives
            // null.
            entry.NMDiscountPrice = this.getOriginalMoney(entry.MDiscountPrice);

            if (!this.config.Rounding)
            {
                entry.NMDiscountPrice = entry.NMDiscountPrice.ToPrice();
            }
        }// public void MDiscountPriceToNMDiscountPrice(IBillCalculatorEntity entry)

        /// <summary>
        /// 本位币含税单价改变时，重新计算单据
        /// </summary>
        /// <param name="entry"></param>
        public void MPriceChange(IBillCalculatorEntity entry)
        {
            // Defaults are applied before the null check.
            this.InitializeEntry(entry);
            // An empty home order price empties all prices and totals.
            if (!entry.MPrice.HasValue)
            {
                // Nulls all twelve prices.
                this.ClearPrice(entry);

                // Nulls the main totals and tax amounts.
                this.ClearTotal(entry);
            }
            else
            {
                // A present price recalculates the line through the home order-price handler.
                this.AllMPriceChange(entry);
            }

            this.SetAssistantUnit(entry);
        }

        /// <summary>
        /// 本位币单价改变时，转本位币折后单价
        /// </summary>
        /// <param name="entry"></param>
        public void MPriceToMDiscountPrice(IBillCalculatorEntity entry)
        {
            this.State |= NumericState.MDiscountPrice;

            // MDiscountPrice = MPrice * Discount, for example 120 * 0.9 = 108.
            entry.MDiscountPrice = entry.MPrice * entry.Discount;
            if (!this.config.Rounding)
            {
                entry.MDiscountPrice = entry.MDiscountPrice.ToPrice();
            }
        }

        /// <summary>
        /// 本位币单价改变时，更新原币价格
        /// </summary>
        /// <param name="entry"></param>
        public void MPriceToNMPrice(IBillCalculatorEntity entry)
        {
            this.State |= NumericState.NMPrice;

            // NMPrice = getOriginalMoney(MPrice), left unchanged when there is no currency or its
            // CID is zero or less.
            entry.NMPrice = this.getOriginalMoney(entry.MPrice);
            if (!this.config.Rounding)
            {
                entry.NMPrice = entry.NMPrice.ToPrice();
            }
        }

        /// <summary>
        /// 本位币单价改变时，更新价格(含)
        /// </summary>
        /// <param name="entry"></param>
        public void MPriceToPrice(IBillCalculatorEntity entry)
        {
            this.State |= NumericState.Price;
            // A null or zero rate gives Price 0 instead of dividing.
            if (DecimalExtensions.IsNullOrZero(entry.MUnitRate))
            {
                entry.Price = 0;

                return;
            }

            // Price = MPrice / MUnitRate, for example 120 / 12 = 10.
            entry.Price = entry.MPrice / entry.MUnitRate;
            if (!this.config.Rounding)
            {
                entry.Price = entry.Price.ToPrice();
            }
        }// public void MPriceToPrice(IBillCalculatorEntity entry)

        /// <summary>
        /// 订单金额=订单单价*订单数量
        /// </summary>
        /// <param name="entry"></param>
        public void MPriceToTotal(IBillCalculatorEntity entry)
        {
            // The null assignment is immediately overwritten by the product, which is also null in
            // this case.
            if (entry.MPrice == null || entry.MQty == null)
            {
                entry.Total = null;
            }

            // Total = MPrice * MQty, for example 120 * 10 = 1200.
            entry.Total = entry.MPrice * entry.MQty;
            if (!this.config.Rounding)
            {
                entry.Total = entry.Total.ToTotal();
            }
        }

        /// <summary>
        /// 订单数量改变时，触发该方法，重新计算主要价格,
        /// 折后单价,折后原币单价,折后本位币单价,折后本位币含税单价,折后含税单价,无税价,
        /// 本位币含税单价,本位币单价，明细的折前金额,明细的折后金额，原币明细折前价格.
        /// </summary>
        /// <param name="entry"></param>
        public void MQtyChange(IBillCalculatorEntity entry)
        {
            // A cleared order quantity clears quantities and totals but not prices, and skips
            // InitializeEntry.
            if (entry.MQty == null)
            {
                // Nulls Qty, MQty and FloatQty.
                this.ClearQty(entry);
                // Nulls the main totals and tax amounts.
                this.ClearTotal(entry);
            }
            else
            {
                // State is replaced, not combined, so InitializeEntry will not overwrite a zero
                // MQty from Qty.
                this.State = NumericState.MQty;

                // Defaults Rate, Discount, Tax and MUnitRate before the quantity conversions use
                // them.
                this.InitializeEntry(entry);

                // Qty = MQty * MUnitRate, for example 3 * 12 = 36.
                this.MQtyToQty(entry);

                // Float quantity refreshed from the new base quantity.
                this.QtyToFloatQty(entry);

                // Chooses which price or total leads, from the buy/sale calculation rule, and
                // recalculates the line.
                this.AllqtyChange(entry);
                //当金额需要进行取舍时，最后还需要进行一次格式化
                if (this.config.Rounding)
                {
                    // Formats again after the delegated handler, on the same Rounding condition.
                    this.FormatPrice(entry);

                    this.FormatTotal(entry);

                    this.FormatQty(entry);

                    this.FormatDiscount(entry);
                }
            }

            this.SetAssistantUnit(entry);
        }

        /// <summary>
        /// 根据原币含税单价，订单数量 更新原币进项含税总金额.
        /// </summary>
        /// <param name="entry"></param>
        public void MQtyToNTaxTotal(IBillCalculatorEntity entry)
        {
            // The Max and Min bounds get the same price, so the range totals stay consistent with
            // the line total.
            entry.NTaxTotal = entry.MQty * entry.NMTaxPrice;
            // Max and Min tax totals use the same price with their own quantity bounds; a null
            // bound gives a null total.
            entry.NMaxTaxTotal = entry.MaxMQty * entry.NMTaxPrice;
            entry.NMinTaxTotal = entry.MinMQty * entry.NMTaxPrice;
            if (!this.config.Rounding)
            {
                entry.NTaxTotal = entry.NTaxTotal.ToTotal();
                entry.NMaxTaxTotal = entry.NMaxTaxTotal.ToTotal();
                entry.NMinTaxTotal = entry.NMinTaxTotal.ToTotal();
            }
        }

        /// <summary>
        /// 根据原币含税单价，订单数量 更新原币无税总金额.
        /// </summary>
        /// <param name="entry"></param>
        public void MQtyToNTotal(IBillCalculatorEntity entry)
        {
            // NTotal = MQty * NMPrice, for example 10 * 120 = 1200, with the range totals from
            // MaxMQty and MinMQty.
            entry.NTotal = entry.MQty * entry.NMPrice;
            entry.NMaxTotal = entry.MaxMQty * entry.NMPrice;
            entry.NMinTotal = entry.MinMQty * entry.NMPrice;
            if (!this.config.Rounding)
            {
                entry.NTotal = entry.NTotal.ToTotal();
                entry.NMaxTotal = entry.NMaxTotal.ToTotal();
                entry.NMinTotal = entry.NMinTotal.ToTotal();
            }
        }

        /// <summary>
        /// 函数 订单数量转换为交易数量.
        /// </summary>
        /// <param name="entry"></param>
        public void MQtyToQty(IBillCalculatorEntity entry)
        {
            // With no MQty both quantities are cleared. Otherwise Qty = MQty * MUnitRate, for
            // example 3 boxes * 12 gives 36.
            if (entry.MQty == null)
            {
                entry.Qty = null;
                entry.MQty = null;
                return;
            }

            // Qty = MQty * MUnitRate; a null MUnitRate gives null.
            entry.Qty = entry.MQty * entry.MUnitRate;
            if (!this.config.Rounding)
            {
                entry.Qty = entry.Qty.ToQty();
            }
        }

        /// <summary>
        /// 函数 更新本位币进项含税. 订单价格=进项含税转回订单价格
        /// </summary>
        /// <param name="entry"></param>
        public void MTaxPriceToNMTaxPrice(IBillCalculatorEntity entry)
        {
            this.State |= NumericState.NMTaxPrice;

            // NMTaxPrice = getOriginalMoney(MTaxPrice).
            entry.NMTaxPrice = this.getOriginalMoney(entry.MTaxPrice);
            if (!this.config.Rounding)
            {
                entry.NMTaxPrice = entry.NMTaxPrice.ToPrice();
            }
        }// public void MTaxPriceToNMTaxPrice(IBillCalculatorEntity entry)

        /// <summary>
        /// 折后单价改变触发事件的方法，重新折后本位币单价
        /// </summary>
        /// <param name="entry"></param>
        public void NDiscountPriceChange(IBillCalculatorEntity entry)
        {
            // Defaults are applied before the null check.
            this.InitializeEntry(entry);

            // An empty foreign discounted price empties all prices and totals.
            if (!entry.NDiscountPrice.HasValue)
            {
                // Nulls all twelve prices.
                this.ClearPrice(entry);

                // Nulls the main totals and tax amounts.
                this.ClearTotal(entry);
            }
            else
            {
                // A present price recalculates the line through the foreign discounted-price
                // handler.
                this.AllNDiscontPriceChange(entry);
            }

            this.SetAssistantUnit(entry);
        }

        /// <summary>
        /// 换算原币折扣 函数 更新折后单价（含）
        /// </summary>
        /// <param name="entry"></param>
        public void NDiscountPriceToDiscountPrice(IBillCalculatorEntity entry)
        {
            this.State |= NumericState.DiscountPrice;

            // DiscountPrice = getStandardMoney(NDiscountPrice), for example 10 foreign at
            // BasisType 0 and Rate 6.5 gives 65.
            entry.DiscountPrice = this.getStandardMoney(entry.NDiscountPrice);
            
            if (!this.config.Rounding)
            {
                entry.DiscountPrice = entry.DiscountPrice.ToPrice();
            }
        }// public void NDiscountPriceToDiscountPrice(IBillCalculatorEntity entry)
         
        /// <summary>
        /// 原币折后单价改变时，更新原币轴前单价
        /// </summary>
        /// <param name="entry"></param>
        public void NDiscountPriceToNMDiscountPrice(IBillCalculatorEntity entry)
        {
            this.State |= NumericState.NMDiscountPrice;

            // NMDiscountPrice = NDiscountPrice * MUnitRate, for example 9 * 12 = 108.
            entry.NMDiscountPrice = entry.NDiscountPrice * entry.MUnitRate;
            if (!this.config.Rounding)
            {
                entry.NMDiscountPrice = entry.NMDiscountPrice.ToPrice();
            }
        }

        /// <summary>
        /// 换算原币折扣 函数 更新折后单价（无）
        /// </summary>
        /// <param name="entry"></param>
        public void NDiscountPriceToNPrice(IBillCalculatorEntity entry)
        {
            // Marked before the zero check, so the 0 result is also protected.
            this.State |= NumericState.NPrice;
            if (DecimalExtensions.IsNullOrZero(entry.Discount))
            {
                entry.NPrice = 0;

                return;
            }

            entry.NPrice = entry.NDiscountPrice / entry.Discount;
            if (!this.config.Rounding)
            {
                entry.NPrice = entry.NPrice.ToPrice();
            }
        }

        /// <summary>
        /// 折后价格改变重新更新原币进项含税单价
        /// </summary>
        /// <param name="entry"></param>
        public void NDiscountPriceToNTaxPrice(IBillCalculatorEntity entry)
        {
            const int taxMoneyNumber = 1;
            const int percentThan = 100;

            this.State |= NumericState.NTaxPrice;

            // NTaxPrice = NDiscountPrice * (1 + Tax/100), for example 9 * 1.13 = 10.17.
            entry.NTaxPrice = entry.NDiscountPrice * (taxMoneyNumber + (entry.Tax / percentThan));
            
            if (!this.config.Rounding)
            {
                entry.NTaxPrice = entry.NTaxPrice.ToPrice();
            }
        }// public void NDiscountPriceToNTaxPrice(IBillCalculatorEntity entry)

        /// <summary>
        /// 函数 折后金额改变重新计算单据 数量,计价数量,折后总金额,原币折后金额,折后本位币金额,折后单价(不含税),
        /// 折后单价(含),折后本位币单价,折后本位币含税单价,折后原币含税单价,折后原币单价,原币折后单价,原币折后含税单价,折后含税单价.
        /// </summary>
        /// <param name="entry"></param>
        public void NDiscountTotalChange(IBillCalculatorEntity entry)
        {
            // Defaults are applied before the null check.
            this.InitializeEntry(entry);

            // An empty foreign discounted total empties all prices and totals.
            if (!entry.NDiscountTotal.HasValue)
            {
                // Nulls all twelve prices.
                this.ClearPrice(entry);

                // Nulls the main totals and tax amounts.
                this.ClearTotal(entry);
            }
            else
            {
                // A present total recalculates the line through the foreign discounted-total
                // handler.
                this.AllNDiscountTotalChange(entry);
            }

            this.SetAssistantUnit(entry);
        }

        /// <summary>
        /// 根据原币折后金额 计算含税金额 用于更新个税组成金额 含税数 原币折后折后单价（含），本位币同上.
        /// </summary>
        /// <param name="entry"></param>
        public void NDiscountTotalToDiscountPrice(IBillCalculatorEntity entry)
        {
            // Returns before marking State, so a missing base quantity leaves DiscountPrice open
            // for a later step.
            if (entry.Qty.IsNullOrZero())
            {
                return;
            }

            // Marked here, so every path below, including the gift and shortcut paths, counts as
            // having set DiscountPrice.
            this.State |= NumericState.DiscountPrice;

            // A gift that is not a promotion gift is priced at 0 unless PromotionType is 2.
            if (entry.IsGift && entry.IsPromoGift.IsNullOrZero())
            {
                // Gift lines whose IsPromoGift is null or zero are priced by PromotionType.
                var promotionType = entry.PromotionType;
                if (promotionType == null || promotionType != 2)
                {
                    // Any PromotionType other than 2, including null, gives the gift a discounted
                    // price of 0.
                    entry.DiscountPrice = 0;
                    return;
                }
            }

            // These shortcuts copy a sibling price, without dividing, when the conversion factor
            // is 1 and the sibling is already settled. This keeps the prices identical and avoids
            // rounding drift.
            if (entry.MUnitRate == 1 && this.containState(NumericState.MDiscountPrice))
            {
                // With one base unit per order unit, the settled order-unit price is copied.
                entry.DiscountPrice = entry.MDiscountPrice;
                return;
            }

            // With rate 1 the foreign and home prices are equal, so the settled foreign price is
            // copied.
            if (entry.Rate == 1 && this.containState(NumericState.NDiscountPrice))
            {
                entry.DiscountPrice = entry.NDiscountPrice;
                return;
            }

            // With Discount 1 the discounted price equals the settled list price.
            if (entry.Discount == 1 && this.containState(NumericState.Price))
            {
                entry.DiscountPrice = entry.Price;
                return;
            }

            // With Tax 0 the discounted price equals the settled tax-inclusive price.
            if (entry.Tax == 0 && this.containState(NumericState.TaxPrice))
            {
                entry.DiscountPrice = entry.TaxPrice;
                return;
            }

            // The home total is rounded to total precision before dividing, so the price matches
            // the displayed total.
            entry.DiscountPrice = NumericCalculatorExtensions.ToTotal(this.getStandardMoney(entry.NDiscountTotal)) / entry.Qty;
            if (!this.config.Rounding)
            {
                entry.DiscountPrice = entry.DiscountPrice.ToPrice();
            }
        }

        /// <summary>
        /// 函数 更新折后价格原币折后成交金额（成交）-本位币折后成交金额（成交）
        /// </summary>
        /// <param name="entry"></param>
        public void NDiscountTotalToDiscountTotal(IBillCalculatorEntity entry)
        {
            // DiscountTotal = getStandardMoney(NDiscountTotal); a null foreign total gives null.
            entry.DiscountTotal = this.getStandardMoney(entry.NDiscountTotal);
            // Max bound converted the same way, so the home range follows the foreign one.
            entry.MaxDiscountTotal = this.getStandardMoney(entry.NMaxDiscountTotal);
            // Min bound converted the same way.
            entry.MinDiscountTotal = this.getStandardMoney(entry.NMinDiscountTotal);
            if (!this.config.Rounding)
            {
                entry.DiscountTotal = entry.DiscountTotal.ToTotal();
                entry.MaxDiscountTotal = entry.MaxDiscountTotal.ToTotal();
                entry.MinDiscountTotal = entry.MinDiscountTotal.ToTotal();
            }
        } // public void NDiscountTotalToDiscountTotal(IBillCalculatorEntity entry)

        /// <summary>
        /// 函数 更新折后单价（无）
        /// </summary>
        /// <param name="entry"></param>
        public void NDiscountTotalToMDiscountPrice(IBillCalculatorEntity entry)
        {
            // Returns before marking State when the order quantity is null or zero; gifts get no
            // exception here.
            if (entry.MQty.IsNullOrZero())
            {
                return;
            }

            // Marked here, so the gift, shortcut and division paths all protect MDiscountPrice
            // from later steps.
            this.State |= NumericState.MDiscountPrice;

            if (entry.IsGift && entry.IsPromoGift.IsNullOrZero())
            {
                var promotionType = entry.PromotionType;
                if (promotionType == null || promotionType != 2)
                {
                    entry.MDiscountPrice = 0;
                    return;
                }
            }

            // With one base unit per order unit, the settled base-unit discounted price is copied.
            if (entry.MUnitRate == 1 && this.containState(NumericState.DiscountPrice))
            {
                entry.MDiscountPrice = entry.DiscountPrice;
                return;
            }

            // With rate 1, the settled foreign order-unit discounted price is copied.
            if (entry.Rate == 1 && this.containState(NumericState.NMDiscountPrice))
            {
                entry.MDiscountPrice = entry.NMDiscountPrice;
                return;
            }

            // With Discount 1, the settled home order-unit list price is copied.
            if (entry.Discount == 1 && this.containState(NumericState.MPrice))
            {
                entry.MDiscountPrice = entry.MPrice;
                return;
            }

            // With Tax 0, the settled home order-unit tax price is copied.
            if (entry.Tax == 0 && this.containState(NumericState.MTaxPrice))
            {
                entry.MDiscountPrice = entry.MTaxPrice;
                return;
            }

            // MDiscountPrice is the home discounted total, formatted with ToTotal whatever
            // config.Rounding says, divided by MQty, for example 1080 / 10 = 108.
            entry.MDiscountPrice = NumericCalculatorExtensions.ToTotal(this.getStandardMoney(entry.NDiscountTotal)) / entry.MQty;
            if (!this.config.Rounding)
            {
                entry.MDiscountPrice = entry.MDiscountPrice.ToPrice();
            }
        }

        /// <summary>
        /// 函数，根据折后金额换算订单数量 参数.
        /// </summary>
        /// <param name="entry"></param>
        public void NDiscountTotalToMQty(IBillCalculatorEntity entry)
        {
            // Returns without touching MQty when NMDiscountPrice is null or zero.
            if (DecimalExtensions.IsNullOrZero(entry.NMDiscountPrice))
            {
                return;
            }

            // MQty = NDiscountTotal / NMDiscountPrice, for example 1080 / 108 = 10.
            entry.MQty = entry.NDiscountTotal / entry.NMDiscountPrice;
            if (!this.config.Rounding)
            {
                entry.MQty = entry.MQty.ToQty();
            }
        }

        /// <summary>
        /// 函数 用于更新折后原币单价（含）
        /// </summary>
        /// <param name="entry"></param>
        public void NDiscountTotalToNDiscountPrice(IBillCalculatorEntity entry)
        {
            // Returns before marking State when the base quantity is null or zero.
            if (entry.Qty.IsNullOrZero())
            {
                return;
            }

            // Marked here, so every path below protects NDiscountPrice from later steps.
            this.State |= NumericState.NDiscountPrice;

            if (entry.IsGift && entry.IsPromoGift.IsNullOrZero())
            {
                var promotionType = entry.PromotionType;
                if (promotionType == null || promotionType != 2)
                {
                    entry.NDiscountPrice = 0;

                    return;
                }
            }

            // With one base unit per order unit, the settled foreign order-unit discounted price
            // is copied.
            if (entry.MUnitRate == 1 && this.containState(NumericState.NMDiscountPrice))
            {
                entry.NDiscountPrice = entry.NMDiscountPrice;

                return;
            }

            // With rate 1, the settled home base-unit discounted price is copied.
            if (entry.Rate == 1 && this.containState(NumericState.DiscountPrice))
            {
                entry.NDiscountPrice = entry.DiscountPrice;

                return;
            }

            // With Discount 1, the settled foreign list price is copied.
            if (entry.Discount == 1 && this.containState(NumericState.NPrice))
            {
                entry.NDiscountPrice = entry.NPrice;

                return;
            }

            // With Tax 0, the settled foreign tax price is copied.
            if (entry.Tax == 0 && this.containState(NumericState.NTaxPrice))
            {
                entry.NDiscountPrice = entry.NTaxPrice;
                return;
            }
            // NDiscountPrice = NDiscountTotal / Qty, for example 1080 / 36 = 30; the total stays
            // in foreign currency, so no conversion precedes the division.
            entry.NDiscountPrice = entry.NDiscountTotal / entry.Qty;
            if (!this.config.Rounding)
            {
                entry.NDiscountPrice = entry.NDiscountPrice.ToPrice();
            }
        }

        /// <summary>
        /// 函数 更新折后金额（无）
        /// </summary>
        /// <param name="entry"></param>
        public void NDiscountTotalToNMDiscountPrice(IBillCalculatorEntity entry)
        {
            // There is no quantity check before marking, so the bit is set even when MQty is null
            // or 0.
            this.State |= NumericState.NMDiscountPrice;

            if (entry.IsGift && entry.IsPromoGift.IsNullOrZero())
            {
                var promotionType = entry.PromotionType;
                if (promotionType == null || promotionType != 2)
                {
                    entry.NMDiscountPrice = 0;
                    return;
                }
            }

            // Shortcuts here are tried in the order Discount, Tax, MUnitRate, Rate.
            if (entry.Discount == 1 && this.containState(NumericState.NMPrice))
            {
                entry.NMDiscountPrice = entry.NMPrice;

                return;
            }

            // With Tax 0, the settled foreign order-unit tax price is copied.
            if (entry.Tax == 0 && this.containState(NumericState.NMTaxPrice))
            {
                entry.NMDiscountPrice = entry.NMTaxPrice;

                return;
            }

            // With one base unit per order unit, the settled foreign base-unit discounted price is
            // copied.
            if (entry.MUnitRate == 1 && this.containState(NumericState.NDiscountPrice))
            {
                entry.NMDiscountPrice = entry.NDiscountPrice;

                return;
            }

            // With rate 1, the settled home order-unit discounted price is copied.
            if (entry.Rate == 1 && this.containState(NumericState.MDiscountPrice))
            {
                entry.NMDiscountPrice = entry.MDiscountPrice;
                
                return;
            }

            // A zero MQty keeps the previous price; a null MQty reaches the division and gives
            // null.
            if (entry.MQty == 0)
            {
                return;
            }

            // NMDiscountPrice = NDiscountTotal / MQty, for example 1080 / 10 = 108.
            entry.NMDiscountPrice = entry.NDiscountTotal / entry.MQty;
            if (!this.config.Rounding)
            {
                entry.NMDiscountPrice = entry.NMDiscountPrice.ToPrice();
            }
        }

        /// <summary>
        /// 函数 更新原币折后计税金额
        /// </summary>
        /// <param name="entry"></param>
        public void NDiscountTotalToNTaxTotal(IBillCalculatorEntity entry)
        {
            const int taxMoneyNumber = 1;
            const int percentThan = 100;

            // The MQty-based tax total is used only with PriceStyle 2 and no order quantity.
            if (entry.PriceStyle == 2 && DecimalExtensions.IsNullOrZero(entry.MQty))
            {
                // Rebuilds the tax totals from MQty * NMTaxPrice; with MQty null or zero, as the
                // condition requires, the main total comes out null or 0.
                this.MQtyToNTaxTotal(entry);

                return;
            }

            // NTaxTotal = NDiscountTotal * (1 + Tax/100), for example 1000 * 1.13 = 1130.
            entry.NTaxTotal = entry.NDiscountTotal * (taxMoneyNumber + (entry.Tax / percentThan));

            // Max tax total scaled by the same factor from the Max discounted total.
            entry.NMaxTaxTotal = entry.NMaxDiscountTotal * (taxMoneyNumber + (entry.Tax / percentThan));

            // Min tax total scaled by the same factor from the Min discounted total.
            entry.NMinTaxTotal = entry.NMinDiscountTotal * (taxMoneyNumber + (entry.Tax / percentThan));

            if (!this.config.Rounding)
            {
                entry.NTaxTotal = entry.NTaxTotal.ToTotal();
                entry.NMaxTaxTotal = entry.NMaxTaxTotal.ToTotal();
                entry.NMinTaxTotal = entry.NMinTaxTotal.ToTotal();
            }
        }

        /// <summary>
        /// 函数 更新原币无税成交金额
        /// </summary>
        /// <param name="entry"></param>
        public void NDiscountTotalToNTotal(IBillCalculatorEntity entry)
        {
            // A null or zero discount makes every pre-discount total 0, including the bounds.
            if (DecimalExtensions.IsNullOrZero(entry.Discount))
            {
                entry.NTotal = 0;

                entry.NMaxTotal = 0;

                entry.NMinTotal = 0;

                return;
            }

            // NTotal = NDiscountTotal / Discount, for example 450 / 0.9 = 500.
            entry.NTotal = entry.NDiscountTotal / entry.Discount;

            // The Max bound is divided by the same discount.
            entry.NMaxTotal = entry.NMaxDiscountTotal / entry.Discount;

            // The Min bound is divided by the same discount.
            entry.NMinTotal = entry.NMinDiscountTotal / entry.Discount;

            if (!this.config.Rounding)
            {
                entry.NTotal = entry.NTotal.ToTotal();
                entry.NMaxTotal = entry.NMaxTotal.ToTotal();
                entry.NMinTotal = entry.NMinTotal.ToTotal();
            }
        }

        /// <summary>
        /// 原币折后单价改变重新计算单据 明细的折后单价
        /// </summary>
        /// <param name="entry"></param>
        public void NMDiscountPriceChange(IBillCalculatorEntity entry)
        {
            // Defaults are applied before the null check.
            this.InitializeEntry(entry);

            // An empty foreign order discounted price empties all prices and totals.
            if (!entry.NMDiscountPrice.HasValue)
            {
                // Nulls all twelve prices.
                this.ClearPrice(entry);

                // Nulls the main totals and tax amounts.
                this.ClearTotal(entry);
            }
            else
            {
                // A present price recalculates the line through the foreign order-unit
                // discounted-price handler.
                this.AllNMDiscontPriceChange(entry);
            }

            this.SetAssistantUnit(entry);
        }

        /// <summary>
        /// 根据原币折后单价，重新计算折后本位币单价
        /// </summary>
        /// <param name="entry"></param>
        public void NMDiscountPriceToMDiscountPrice(IBillCalculatorEntity entry)
        {
            this.State |= NumericState.MDiscountPrice;

            // MDiscountPrice = getStandardMoney(NMDiscountPrice).
            entry.MDiscountPrice = this.getStandardMoney(entry.NMDiscountPrice);

            if (!this.config.Rounding)
            {
                entry.MDiscountPrice = entry.MDiscountPrice.ToPrice();
            }
        }

        /// <summary>
        /// 根据原币折后单价，重新计算折后单价（含），折后本位单价
        /// </summary>
        /// <param name="entry"></param>
        public void NMDiscountPriceToNDiscountPrice(IBillCalculatorEntity entry)
        {
            // Marked before the zero check, so the 0 result is also protected.
            this.State |= NumericState.NDiscountPrice;
            if (DecimalExtensions.IsNullOrZero(entry.MUnitRate))
            {
                entry.NDiscountPrice = 0;
                return;
            }

            // NDiscountPrice = NMDiscountPrice / MUnitRate, for example 108 / 12 = 9.
            entry.NDiscountPrice = entry.NMDiscountPrice / entry.MUnitRate;
            if (!this.config.Rounding)
            {
                entry.NDiscountPrice = entry.NDiscountPrice.ToPrice();
            }
        }

        /// <summary>
        /// 根据原币折后单价， 订单数量计算 更新原币折后金额.
        /// </summary>
        /// <param name="entry"></param>
        public void NMDiscountPriceToNDiscountTotal(IBillCalculatorEntity entry)
        {
            // NDiscountTotal = NMDiscountPrice * MQty, for example 108 * 10 = 1080.
            entry.NDiscountTotal = entry.NMDiscountPrice * entry.MQty;
            // Max discounted total from the same price and MaxMQty.
            entry.NMaxDiscountTotal = entry.NMDiscountPrice * entry.MaxMQty;
            // Min discounted total from the same price and MinMQty.
            entry.NMinDiscountTotal = entry.NMDiscountPrice * entry.MinMQty;
            if (!this.config.Rounding)
            {
                entry.NDiscountTotal = entry.NDiscountTotal.ToTotal();
                entry.NMaxDiscountTotal = entry.NMaxDiscountTotal.ToTotal();
                entry.NMinDiscountTotal = entry.NMinDiscountTotal.ToTotal();
            }
        }

        /// <summary>
        /// 根据本位币折后单价，重新计算本位币单价
        /// </summary>
        /// <param name="entry"></param>
        public void NMDiscountPriceToNMPrice(IBillCalculatorEntity entry)
        {
            // Marked before the zero check, so the 0 result is also protected.
            this.State |= NumericState.NMPrice;

            if (DecimalExtensions.IsNullOrZero(entry.Discount))
            {
                entry.NMPrice = 0;

                return;
            }

            // NMPrice = NMDiscountPrice / Discount, for example 108 / 0.9 = 120.
            entry.NMPrice = entry.NMDiscountPrice / entry.Discount;
            if (!this.config.Rounding)
            {
                entry.NMPrice = entry.NMPrice.ToPrice();
            }
        }

        /// <summary>
        /// 原币折后单价改变触发事件的方法，重新计算本位币含税单价
        /// </summary>
        /// <param name="entry"></param>
        public void NMDiscountPriceToNMTaxPrice(IBillCalculatorEntity entry)
        {
            const int taxMoneyNumber = 1;
            const int percentThan = 100;

            this.State |= NumericState.NMTaxPrice;

            // NMTaxPrice = NMDiscountPrice * (1 + Tax/100), for example 108 * 1.13 = 122.04.
            entry.NMTaxPrice = entry.NMDiscountPrice * (taxMoneyNumber + (entry.Tax / percentThan));
            if (!this.config.Rounding)
            {
                entry.NMTaxPrice = entry.NMTaxPrice.ToPrice();
            }
        }

        /// <summary>
        /// 重新计算单据价格本位币折后单价 折后单价（除去税率后的实际单价）.
        /// </summary>
        /// <param name="entry"></param>
        public void NMPriceChange(IBillCalculatorEntity entry)
        {
            // Defaults are applied before the null check.
            this.InitializeEntry(entry);

            // An empty foreign order price empties all prices and totals.
            if (!entry.NMPrice.HasValue)
            {
                // Nulls all twelve prices.
                this.ClearPrice(entry);

                // Nulls the main totals and tax amounts.
                this.ClearTotal(entry);
            }
            else
            {
                // A present price recalculates the line through the foreign order-price handler.
                this.AllNMPriceChange(entry);
            }

            //当金额需要进行取舍时，最后还需要进行一次格式化
            if (this.config.Rounding)
            {
                // Unlike most wrappers, this one also formats, on both the cleared and the
                // recalculated path.
                this.FormatPrice(entry);

                this.FormatTotal(entry);

                this.FormatQty(entry);

                this.FormatDiscount(entry);
            }

            this.SetAssistantUnit(entry);
        }

        /// <summary>
        /// 本位币单价改变时，更新本位币价格
        /// </summary>
        /// <param name="entry"></param>
        public void NMPriceToMPrice(IBillCalculatorEntity entry)
        {
            this.State |= NumericState.MPrice;
            
            // MPrice = getStandardMoney(NMPrice), for example 20 foreign at BasisType 0 and Rate
            // 6.5 gives 130.
            entry.MPrice = this.getStandardMoney(entry.NMPrice);
            if (!this.config.Rounding)
            {
                entry.MPrice = entry.MPrice.ToPrice();
            }
        }

        /// <summary>
        /// 本位币单价改变时，转本位币折后单价
        /// </summary>
        /// <param name="entry"></param>
        public void NMPriceToNMDiscountPrice(IBillCalculatorEntity entry)
        {
            this.State |= NumericState.NMDiscountPrice;

            // NMDiscountPrice = NMPrice * Discount, for example 120 * 0.9 = 108.
            entry.NMDiscountPrice = entry.NMPrice * entry.Discount;
            if (!this.config.Rounding)
            {
                entry.NMDiscountPrice = entry.NMDiscountPrice.ToPrice();
            }
        }

        /// <summary>
        /// 本位币单价改变时，更新折前价格 涉及：折前单价,本位币折前单价
        /// </summary>
        /// <param name="entry"></param>
        public void NMPriceToNPrice(IBillCalculatorEntity entry)
        {
            // Marked before the zero check, so the 0 result is also protected.
            this.State |= NumericState.NPrice;
            if (DecimalExtensions.IsNullOrZero(entry.MUnitRate))
            {
                entry.NPrice = 0;

                return;
            }

            // NPrice = NMPrice / MUnitRate, for example 120 / 12 = 10.
            entry.NPrice = entry.NMPrice / entry.MUnitRate;
            if (!this.config.Rounding)
            {
                entry.NPrice = entry.NPrice.ToPrice();
            }
        }

        /// <summary>
        /// 根据本位币折后单价， 订单数量 更新本位币折后金额.
        /// </summary>
        /// <param name="entry"></param>
        public void NMpriceToNTotal(IBillCalculatorEntity entry)
        {
            // Unlike MQtyToNTotal, only the main total is set and the range totals are left as
            // they are.
            entry.NTotal = entry.NMPrice * entry.MQty;
            
            if (!this.config.Rounding)
            {
                entry.NTotal = entry.NTotal.ToTotal();
            }
        } // public void NMpriceToNTotal(IBillCalculatorEntity entry)

        /// <summary>
        /// 原币进项含税改变重新计算单据.
        /// </summary>
        /// <param name="entry"></param>
        public void NMTaxPriceChange(IBillCalculatorEntity entry)
        {
            // Defaults are applied before the null check.
            this.InitializeEntry(entry);

            // An empty foreign order tax price empties all prices and totals.
            if (!entry.NMTaxPrice.HasValue)
            {
                // Nulls all twelve prices.
                this.ClearPrice(entry);

                // Nulls the main totals and tax amounts.
                this.ClearTotal(entry);
            }
            else
            {
                // A present price recalculates the line through the foreign order tax-price
                // handler.
                this.AllNMTaxPriceChange(entry);
            }

            this.SetAssistantUnit(entry);
        }

        /// <summary>
        /// 本位币单价改变时，更新本位币价格
        /// </summary>
        /// <param name="entry"></param>
        public void NMTaxPriceToMTaxPrice(IBillCalculatorEntity entry)
        {
            this.State |= NumericState.MTaxPrice;
            
            // MTaxPrice = getStandardMoney(NMTaxPrice).
            entry.MTaxPrice = this.getStandardMoney(entry.NMTaxPrice);
            if (!this.config.Rounding)
            {
                entry.MTaxPrice = entry.MTaxPrice.ToPrice();
            }
        }

        /// <summary>
        /// 本位币单价改变时，转本位币折后单价
        /// </summary>
        /// <param name="entry"></param>
        public void NMTaxPriceToNMDiscountPrice(IBillCalculatorEntity entry)
        {
            const int taxMoneyNumber = 1;
            const int percentThan = 100;

            this.State |= NumericState.NMDiscountPrice;

            // NMDiscountPrice = NMTaxPrice / (1 + Tax/100), for example 122.04 / 1.13 = 108.
            entry.NMDiscountPrice = entry.NMTaxPrice / (taxMoneyNumber + (entry.Tax / percentThan));
            if (!this.config.Rounding)
            {
                entry.NMDiscountPrice = entry.NMDiscountPrice.ToPrice();
            }
        }

        /// <summary>
        /// 本位币单价改变时，更新原币价格
        /// </summary>
        /// <param name="entry"></param>
        public void NMTaxPriceToNTaxPrice(IBillCalculatorEntity entry)
        {
            // Marked before the zero check, so the 0 result is also protected.
            this.State |= NumericState.NTaxPrice;
            if (DecimalExtensions.IsNullOrZero(entry.MUnitRate))
            {
                entry.NTaxPrice = 0;

                return;
            }

            // NTaxPrice = NMTaxPrice / MUnitRate, for example 122.04 / 12 = 10.17.
            entry.NTaxPrice = entry.NMTaxPrice / entry.MUnitRate;
            if (!this.config.Rounding)
            {
                entry.NTaxPrice = entry.NTaxPrice.ToPrice();
            }
        }

        /// <summary>
        /// 成交原币无税单价改变 ，折后单价-原币折后金额-原币单价-
        ///  明细的成交金额.
        /// </summary>
        /// <param name="entry"></param>
        public void NPriceChange(IBillCalculatorEntity entry)
        {
            // Defaults are applied before the null check.
            this.InitializeEntry(entry);

            // An empty foreign list price empties all prices and totals.
            if (!entry.NPrice.HasValue)
            {
                // Nulls all twelve prices.
                this.ClearPrice(entry);

                // Nulls the main totals and tax amounts.
                this.ClearTotal(entry);
            }
            else
            {
                // A present price recalculates the line through the foreign list-price handler.
                this.AllNPriceChange(entry);
            }

            this.SetAssistantUnit(entry);
        }

        /// <summary>
        /// 根据原币折后单价，重新计算折后原币单价
        /// </summary>
        /// <param name="entry"></param>
        public void NPriceToNDiscountPrice(IBillCalculatorEntity entry)
        {
            this.State |= NumericState.NDiscountPrice;

            // NDiscountPrice = NPrice * Discount, for example 10 * 0.9 = 9.
            entry.NDiscountPrice = entry.NPrice * entry.Discount;
            if (!this.config.Rounding)
            {
                entry.NDiscountPrice = entry.NDiscountPrice.ToPrice();
            }
        }

        /// <summary>
        /// 函数：根据原币折后单价 数量计算 更新原币折后金额.
        /// </summary>
        /// <param name="entry"></param>
        public void NPriceToNDiscountTotal(IBillCalculatorEntity entry)
        {
            // Reads the discounted foreign price, not NPrice: NDiscountTotal = NDiscountPrice *
            // Qty, for example 9 * 10 = 90.
            entry.NDiscountTotal = entry.NDiscountPrice * entry.Qty;
            
            if (!this.config.Rounding)
            {
                entry.NDiscountTotal = entry.NDiscountTotal.ToTotal();
            }
        }

        /// <summary>
        /// 原币单价改变时，更新原币进项含税单价
        /// </summary>
        /// <param name="entry"></param>
        public void NPriceToNMPrice(IBillCalculatorEntity entry)
        {
            this.State |= NumericState.NMPrice;
            if (DecimalExtensions.IsNullOrZero(entry.MUnitRate))
            {
                entry.NMPrice = 0;

                return;
            }

            // NMPrice = NPrice * MUnitRate, for example 10 * 12 = 120.
            entry.NMPrice = entry.NPrice * entry.MUnitRate;
            if (!this.config.Rounding)
            {
                entry.NMPrice = entry.NMPrice.ToPrice();
            }
        }

        /// <summary>
        /// 函数 更新折后价格.
        /// </summary>
        /// <param name="entry"></param>
        public void NPriceToPrice(IBillCalculatorEntity entry)
        {
            this.State |= NumericState.Price;

            // Price = getStandardMoney(NPrice).
            entry.Price = this.getStandardMoney(entry.NPrice);
            if (!this.config.Rounding)
            {
                entry.Price = entry.Price.ToPrice();
            }
        }

        /// <summary>
        /// 更新原币折后计税金额。
        /// </summary>
        /// <param name="entry"></param>
        public void NTaxMoney(IBillCalculatorEntity entry)
        {
            // NTaxMoney = NTaxTotal - NDiscountTotal, for example 1130 - 1000 = 130; any null side
            // gives null.
            entry.NTaxMoney = entry.NTaxTotal - entry.NDiscountTotal;
            // The Max amount comes from the Max totals.
            entry.NMaxTaxMoney = entry.NMaxTaxTotal - entry.NMaxDiscountTotal;
            // The Min amount comes from the Min totals.
            entry.NMinTaxMoney = entry.NMinTaxTotal - entry.NMinDiscountTotal;
            if (!this.config.Rounding)
            {
                entry.NTaxMoney = entry.NTaxMoney.ToTotal();
                entry.NMaxTaxMoney = entry.NMaxTaxMoney.ToTotal();
                entry.NMinTaxMoney = entry.NMinTaxMoney.ToTotal();
            }
        }

        /// <summary>
        /// 成交原币折后计税金额改变时，重新计算单据 折后总金额 原币折后折前金额，折后本位币金额，含税总价，本位币计税金额.
        /// </summary>
        /// <param name="entry"></param>
        public void NTaxMoneyChange(IBillCalculatorEntity entry)
        {
            // Defaults are applied before the null check.
            this.InitializeEntry(entry);

            // The check is on the discounted total, not on the edited tax amount, because the
            // handler scales that total.
            if (!entry.NDiscountTotal.HasValue)
            {
                // Nulls all twelve prices.
                this.ClearPrice(entry);

                // Nulls the main totals and tax amounts.
                this.ClearTotal(entry);
            }
            else
            {
                // Scales the discounted total by the ratio of new to old tax amount and rebuilds
                // the line.
                this.AllNTaxMoneyChange(entry);
            }

            //当金额需要进行取舍时，最后还需要进行一次格式化
            if (this.config.Rounding)
            {
                // This wrapper formats again after the handler, on the same Rounding condition.
                this.FormatPrice(entry);

                this.FormatTotal(entry);

                this.FormatQty(entry);

                this.FormatDiscount(entry);
            }

            this.SetAssistantUnit(entry);
        }

        /// <summary>
        /// 函数 根据单据原币折后计税金额，更新单据本位币折后计税金额.
        /// </summary>
        /// <param name="entry"></param>
        public void NTaxMoneyToTaxMoney(IBillCalculatorEntity entry)
        {
            // Only the main tax amount is converted; the range amounts are left as they are.
            entry.TaxMoney = this.getStandardMoney(entry.NTaxMoney);
            
            if (!this.config.Rounding)
            {
                entry.TaxMoney = entry.TaxMoney.ToTotal();
            }
        }

        /// <summary>
        /// 根据折后单价更新原币折前单价
        /// </summary>
        /// <param name="entry"></param>
        public void NTaxPriceToNDiscountPrice(IBillCalculatorEntity entry)
        {
            const int taxMoneyNumber = 1;
            const int percentThan = 100;

            this.State |= NumericState.NDiscountPrice;

            // NDiscountPrice = NTaxPrice / (1 + Tax/100), for example 11.3 / 1.13 = 10.
            entry.NDiscountPrice = entry.NTaxPrice / (taxMoneyNumber + (entry.Tax / percentThan));
            
            if (!this.config.Rounding)
            {
                entry.NDiscountPrice = entry.NDiscountPrice.ToPrice();
            }
        }// public void NTaxPriceToNDiscountPrice(IBillCalculatorEntity entry)

        /// <summary>
        /// 函数 更新本位币折后.
        /// </summary>
        /// <param name="entry"></param>
        public void NTaxPriceToTaxPrice(IBillCalculatorEntity entry)
        {
            this.State |= NumericState.TaxPrice;

            // TaxPrice = getStandardMoney(NTaxPrice).
            entry.TaxPrice = this.getStandardMoney(entry.NTaxPrice);
            if (!this.config.Rounding)
            {
                entry.TaxPrice = entry.TaxPrice.ToPrice();
            }
        }

        /// <summary>
        /// 成交原币含税总金额改变时，重新计算单据的折后总金额 折后总金额，原币折后折前金额，折后本位币金额，本位币计税金额，原币计税金额.
        /// </summary>
        /// <param name="entry"></param>
        public void NTaxTotalChange(IBillCalculatorEntity entry)
        {
            // Defaults are applied before the null check.
            this.InitializeEntry(entry);

            // An empty foreign tax total empties all prices and totals.
            if (!entry.NTaxTotal.HasValue)
            {
                // Nulls all twelve prices.
                this.ClearPrice(entry);

                // Nulls the main totals and tax amounts.
                this.ClearTotal(entry);
            }
            else
            {
                // A present total recalculates the line through the foreign tax-total handler.
                this.AllNTaxTotalChange(entry);
            }

            this.SetAssistantUnit(entry);
        }

        /// <summary>
        /// 函数，根据原币折后含税金额 折后原币单价（进项含税） 更新订单数量.
        /// </summary>
        /// <param name="entry"></param>
        public void NTaxTotalToMQty(IBillCalculatorEntity entry)
        {
            // Returns without touching MQty when NMTaxPrice is null or zero.
            if (DecimalExtensions.IsNullOrZero(entry.NMTaxPrice))
            {
                return;
            }

            // MQty = NTaxTotal / NMTaxPrice, for example 1130 / 113 = 10.
            entry.MQty = entry.NTaxTotal / entry.NMTaxPrice;
            if (!this.config.Rounding)
            {
                entry.MQty = entry.MQty.ToQty();
            }
        }

        /// <summary>
        /// 函数, 更新原币折后成交金额
        /// </summary>
        /// <param name="entry"></param>
        public void NTaxTotalToNDiscountTotal(IBillCalculatorEntity entry)
        {
            const int taxMoneyNumber = 1;
            const int percentThan = 100;

            // NDiscountTotal = NTaxTotal / (1 + Tax/100), for example 1130 / 1.13 = 1000.
            entry.NDiscountTotal = entry.NTaxTotal / (taxMoneyNumber + (entry.Tax / percentThan));

            // The Max bound is divided by the same tax factor.
            entry.NMaxDiscountTotal = entry.NMaxTaxTotal / (taxMoneyNumber + (entry.Tax / percentThan));

            // The Min bound is divided by the same tax factor.
            entry.NMinDiscountTotal = entry.NMinTaxTotal / (taxMoneyNumber + (entry.Tax / percentThan));

            if (!this.config.Rounding)
            {
                entry.NDiscountTotal = entry.NDiscountTotal.ToTotal();
                entry.NMaxDiscountTotal = entry.NMaxDiscountTotal.ToTotal();
                entry.NMinDiscountTotal = entry.NMinDiscountTotal.ToTotal();
            }
        }

        /// <summary>
        /// 函数 订单单价 转折前单价和含税单价，用于更新原币进项含税.
        /// </summary>
        /// <param name="entry"></param>
        public void NTaxTotalToNMTaxPrice(IBillCalculatorEntity entry)
        {
            // Returns before any change when the order quantity is null or zero.
            if (DecimalExtensions.IsNullOrZero(entry.MQty))
            {
                return;
            }

            // A zero tax total falls back to the price-based derivation instead of giving a price
            // of 0.
            if (DecimalExtensions.IsNullOrZero(entry.NTaxTotal))
            {
                this.NMDiscountPriceToNMTaxPrice(entry);
                return;
            }

            // PriceStyle 2 leaves NMTaxPrice as it is and its State bit clear.
            if (entry.PriceStyle == 2)
            {
                return;
            }

            // Marked here, so every later path protects NMTaxPrice.
            this.State |= NumericState.NMTaxPrice;

            if (entry.IsGift && entry.IsPromoGift.IsNullOrZero())
            {
                var promotionType = entry.PromotionType;
                if (promotionType == null || promotionType != 2)
                {
                    entry.NMTaxPrice = 0;

                    return;
                }
            }

            // With Tax 0, the settled foreign order-unit discounted price is copied.
            if (entry.Tax == 0 && this.containState(NumericState.NMDiscountPrice))
            {
                entry.NMTaxPrice = entry.NMDiscountPrice;

                return;
            }

            // With one base unit per order unit, the settled foreign base-unit tax price is
            // copied.
            if (entry.MUnitRate == 1 && this.containState(NumericState.NTaxPrice))
            {
                entry.NMTaxPrice = entry.NTaxPrice;
                return;
            }

            // With rate 1, the settled home order-unit tax price is copied.
            if (entry.Rate == 1 && this.containState(NumericState.MTaxPrice))
            {
                entry.NMTaxPrice = entry.MTaxPrice;

                return;
            }

            // NMTaxPrice = NTaxTotal / MQty, for example 1130 / 10 = 113.
            entry.NMTaxPrice = entry.NTaxTotal / entry.MQty;
            if (!this.config.Rounding)
            {
                entry.NMTaxPrice = entry.NMTaxPrice.ToPrice();
            }
        }

        /// <summary>
        /// 函数 更新原币进项含税金额.
        /// </summary>
        /// <param name="entry"></param>
        public void NTaxTotalToNTaxPrice(IBillCalculatorEntity entry)
        {
            // A zero or missing Qty returns early, except for gifts with no IsPromoGift value,
            // which continue so that their price can be zeroed.
            if (DecimalExtensions.IsNullOrZero(entry.Qty) && (!entry.IsGift || entry.IsPromoGift.HasValue))
            {
                    return;
            }

            // A null or zero foreign tax total falls back to the discounted price times the tax
            // factor.
            if (DecimalExtensions.IsNullOrZero(entry.NTaxTotal))
            {
                this.NDiscountPriceToNTaxPrice(entry);

                return;
            }

            // Marked here, so every later path protects NTaxPrice.
            this.State |= NumericState.NTaxPrice;

            if (entry.IsGift && entry.IsPromoGift.IsNullOrZero())
            {
                var promotionType = entry.PromotionType;
                // Unlike the sibling methods, a null PromotionType also zeroes the price here,
                // because null != 2 is true for nullable ints.
                if (promotionType != 2)
                {
                    entry.NTaxPrice = 0;

                    return;
                }
            }

            // With Tax 0, the settled foreign base-unit discounted price is copied.
            if (entry.Tax == 0 && this.containState(NumericState.NDiscountPrice))
            {
                entry.NTaxPrice = entry.NDiscountPrice;

                return;
            }

            // With one base unit per order unit, the settled foreign order-unit tax price is
            // copied.
            if (entry.MUnitRate == 1 && this.containState(NumericState.NMTaxPrice))
            {
                entry.NTaxPrice = entry.NMTaxPrice;

                return;
            }

            // With rate 1, the settled home base-unit tax price is copied.
            if (entry.Rate == 1 && this.containState(NumericState.TaxPrice))
            {
                entry.NTaxPrice = entry.TaxPrice;

                return;
            }

            // NTaxPrice = NTaxTotal / Qty, for example 1130 / 100 = 11.3.
            entry.NTaxPrice = entry.NTaxTotal / entry.Qty;
            if (!this.config.Rounding)
            {
                entry.NTaxPrice = entry.NTaxPrice.ToPrice();
            }
        }

        /// <summary>
        /// 函数 更新折后含税成交金额.
        /// </summary>
        /// <param name="entry"></param>
        public void NTaxTotalToTaxTotal(IBillCalculatorEntity entry)
        {
            // TaxTotal = getStandardMoney(NTaxTotal).
            entry.TaxTotal = this.getStandardMoney(entry.NTaxTotal);

            // The Max bound is converted the same way.
            entry.MaxTaxTotal = this.getStandardMoney(entry.NMaxTaxTotal);

            // The Min bound is converted the same way.
            entry.MinTaxTotal = this.getStandardMoney(entry.NMinTaxTotal);

            if (!this.config.Rounding)
            {
                entry.TaxTotal = entry.TaxTotal.ToTotal();
                entry.MaxTaxTotal = entry.MaxTaxTotal.ToTotal();
                entry.MinTaxTotal = entry.MinTaxTotal.ToTotal();
            }
        }

        /// <summary>
        /// 成交原币无税总金额改变重新计算单据 明细的折后单,折后金额含税成交金额,折后本位币单价,本位币含税折后单价,原币折后单价,原币折后金额,原币无税成交金额,订单数量.
        /// </summary>
        /// <param name="entry"></param>
        public void NTotalChange(IBillCalculatorEntity entry)
        {
            // Defaults are applied before the null check.
            this.InitializeEntry(entry);

            // An empty foreign pre-discount total empties all prices and totals.
            if (!entry.NTotal.HasValue)
            {
                // Nulls all twelve prices.
                this.ClearPrice(entry);

                // Nulls the main totals and tax amounts.
                this.ClearTotal(entry);
            }
            else
            {
                // A present total recalculates the line through the foreign-total handler.
                this.AllNTotalChange(entry);
            }

            this.SetAssistantUnit(entry);
        }

        /// <summary>
        /// 本位币折后单价改变时，更新本位币价格
        /// </summary>
        /// <param name="entry"></param>
        public void NTotalToMPrice(IBillCalculatorEntity entry)
        {
            if (DecimalExtensions.IsNullOrZero(entry.MQty))
            {
                // Gifts with no promotion flag are allowed through even with a zero quantity, so
                // they still receive their price of 0.
                if (!entry.IsGift || entry.IsPromoGift.HasValue)
                {
                    return;
                }
            }

            // Marked here, so the gift, shortcut and division paths all protect MPrice.
            this.State |= NumericState.MPrice;

            if (entry.IsGift && entry.IsPromoGift.IsNullOrZero())
            {
                var promotionType = entry.PromotionType;
                if (promotionType == null || promotionType != 2)
                {
                    entry.MPrice = 0;

                    return;
                }
            }

            // With one base unit per order unit, the settled home base-unit list price is copied.
            if (entry.MUnitRate == 1 && this.containState(NumericState.Price))
            {
                entry.MPrice = entry.Price;
                return;
            }

            // With Discount 1, the settled home order-unit discounted price is copied.
            if (entry.Discount == 1 && this.containState(NumericState.MDiscountPrice))
            {
                entry.MPrice = entry.MDiscountPrice;
                return;
            }

            // With rate 1, the settled foreign order-unit list price is copied.
            if (entry.Rate == 1 && this.containState(NumericState.NMPrice))
            {
                entry.MPrice = entry.NMPrice;
                return;
            }

            // MPrice is the home NTotal, formatted with ToTotal whatever config.Rounding says,
            // divided by MQty, for example 1200 / 10 = 120.
            entry.MPrice = NumericCalculatorExtensions.ToTotal(this.getStandardMoney(entry.NTotal)) / entry.MQty;
            if (!this.config.Rounding)
            {
                entry.MPrice = entry.MPrice.ToPrice();
            }
        }

        /// <summary>
        /// 根据单据里的总金额和单价，订单数量计算出数量.
        /// </summary>
        /// <param name="entry"></param> 
        public void NTotalToMQty(IBillCalculatorEntity entry)
        {
            // Returns without touching MQty when NMPrice is null or zero.
            if (DecimalExtensions.IsNullOrZero(entry.NMPrice))
            {
                return;
            }

            // MQty = NTotal / NMPrice, for example 1200 / 120 = 10.
            entry.MQty = entry.NTotal / entry.NMPrice;
            if (!this.config.Rounding)
            {
                entry.MQty = entry.MQty.ToQty();
            }
        }

        /// <summary>
        /// 函数 更新原币折后金额
        /// </summary>
        /// <param name="entry"></param>
        public void NTotalToNDiscountTotal(IBillCalculatorEntity entry)
        {
            // NDiscountTotal = NTotal * Discount, for example 500 * 0.9 = 450.
            entry.NDiscountTotal = entry.NTotal * entry.Discount;

            // Max bound scaled by the same discount.
            entry.NMaxDiscountTotal = entry.NMaxTotal * entry.Discount;

            // Min bound scaled by the same discount.
            entry.NMinDiscountTotal = entry.NMinTotal * entry.Discount;

            if (!this.config.Rounding)
            {
                entry.NDiscountTotal = entry.NDiscountTotal.ToTotal();
                entry.NMaxDiscountTotal = entry.NMaxDiscountTotal.ToTotal();
                entry.NMinDiscountTotal = entry.NMinDiscountTotal.ToTotal();
            }
        }

        /// <summary>
        /// 函数 订单单价 转折前单价 和折后单价，用于更新原币进项含税.
        /// </summary>
        /// <param name="entry"></param>
        public void NTotalToNMPrice(IBillCalculatorEntity entry)
        {
            // Null or zero MQty returns early, except for gifts with no IsPromoGift value.
            if (DecimalExtensions.IsNullOrZero(entry.MQty))
            {
                if (!entry.IsGift || entry.IsPromoGift.HasValue)
                {
                    return;
                }
            }

            // Marked here, so every path below protects NMPrice.
            this.State |= NumericState.NMPrice;

            if (entry.IsGift && entry.IsPromoGift.IsNullOrZero())
            {
                var promotionType = entry.PromotionType;
                if (promotionType == null || promotionType != 2)
                {
                    entry.NMPrice = 0;

                    return;
                }
            }

            // A zero quantity or total copies NTotal as the price, which covers gifts without
            // dividing by zero.
            if (DecimalExtensions.IsNullOrZero(entry.MQty) || DecimalExtensions.IsNullOrZero(entry.NTotal))
            {
                entry.NMPrice = entry.NTotal;
                return;
            }

            // With one base unit per order unit, the settled foreign base-unit list price is
            // copied.
            if (entry.MUnitRate == 1 && this.containState(NumericState.NPrice))
            {
                entry.NMPrice = entry.NPrice;

                return;
            }

            // With Discount 1, the settled foreign order-unit discounted price is copied.
            if (entry.Discount == 1 && this.containState(NumericState.NMDiscountPrice))
            {
                entry.NMPrice = entry.NMDiscountPrice;

                return;
            }

            // With rate 1, the settled home order-unit list price is copied.
            if (entry.Rate == 1 && this.containState(NumericState.MPrice))
            {
                entry.NMPrice = entry.MPrice;

                return;
            }

            // NMPrice = NTotal / MQty, for example 1200 / 10 = 120.
            entry.NMPrice = entry.NTotal / entry.MQty;
            if (!this.config.Rounding)
            {
                entry.NMPrice = entry.NMPrice.ToPrice();
            }
        }

        /// <summary>
        /// 函数 更新原币进项含税金额.
        /// </summary>
        /// <param name="entry"></param>
        public void NTotalToNPrice(IBillCalculatorEntity entry)
        {
            // Null or zero Qty returns early, except for gifts with no IsPromoGift value.
            if (DecimalExtensions.IsNullOrZero(entry.Qty))
            {
                if (!entry.IsGift || entry.IsPromoGift.HasValue)
                {
                    return;
                }
            }

            // Marked here, so every path below protects NPrice.
            this.State |= NumericState.NPrice;

            if (entry.IsGift && entry.IsPromoGift.IsNullOrZero())
            {
                var promotionType = entry.PromotionType;
                if (promotionType == null || promotionType != 2)
                {
                    entry.NPrice = 0;

                    return;
                }
            }

            // With one base unit per order unit, the settled foreign order-unit list price is
            // copied.
            if (entry.MUnitRate == 1 && this.containState(NumericState.NMPrice))
            {
                entry.NPrice = entry.NMPrice;
                return;
            }

            // With rate 1, the settled home base-unit list price is copied.
            if (entry.Rate == 1 && this.containState(NumericState.Price))
            {
                entry.NPrice = entry.Price;
                return;
            }

            // With Discount 1, the settled foreign discounted price is copied.
            if (entry.Discount == 1 && this.containState(NumericState.NDiscountPrice))
            {
                entry.NPrice = entry.NDiscountPrice;
                return;
            }

            // NPrice = NTotal / Qty, for example 1200 / 120 = 10.
            entry.NPrice = entry.NTotal / entry.Qty;
            if (!this.config.Rounding)
            {
                entry.NPrice = entry.NPrice.ToPrice();
            }
        }

        /// <summary>
        /// 函数 更新折后价格.
        /// </summary>
        /// <param name="entry"></param>
        public void NTotalToPrice(IBillCalculatorEntity entry)
        {
            // A null Qty does not return here, and the division later uses Qty ?? 1 so a null
            // quantity divides by 1.
            if (entry.Qty == 0)
            {
                if (!entry.IsGift || entry.IsPromoGift.HasValue)
                {
                    return;
                }
            }

            // Marked here, so every path below protects Price.
            this.State |= NumericState.Price;

            if (entry.IsGift && entry.IsPromoGift.IsNullOrZero())
            {
                var promotionType = entry.PromotionType;
                if (promotionType == null || promotionType != 2)
                {
                    entry.Price = 0;

                    return;
                }
            }

            // With rate 1, the settled foreign list price is copied.
            if (entry.Rate == 1 && this.containState(NumericState.NPrice))
            {
                entry.Price = entry.NPrice;
                return;
            }

            // With one base unit per order unit, the settled home order-unit list price is copied.
            if (entry.MUnitRate == 1 && this.containState(NumericState.MPrice))
            {
                entry.Price = entry.MPrice;
                return;
            }

            // With Discount 1, the settled home discounted price is copied.
            if (entry.Discount == 1 && this.containState(NumericState.DiscountPrice))
            {
                entry.Price = entry.DiscountPrice;
                return;
            }

            // Price is the home NTotal, formatted with ToTotal, divided by Qty, for example 1200 /
            // 120 = 10.
            entry.Price = NumericCalculatorExtensions.ToTotal(this.getStandardMoney(entry.NTotal)) / (entry.Qty??1);
            if (!this.config.Rounding)
            {
                entry.Price = entry.Price.ToPrice();
            }
        }

        /// <summary>
        /// 根据单据里的总金额和单价计算出数量.
        /// </summary>
        /// <param name="entry"></param>
        public void NTotalToQty(IBillCalculatorEntity entry)
        {
            // Returns without touching Qty when NPrice is null or zero.
            if (DecimalExtensions.IsNullOrZero(entry.NPrice))
            {
                return;
            }

            // Qty = NTotal / NPrice, for example 1200 / 10 = 120.
            entry.Qty = entry.NTotal / entry.NPrice;
            if (!this.config.Rounding)
            {
                entry.Qty = entry.Qty.ToQty();
            }
        }

        /// <summary>
        /// 函数 更新折后金额
        /// </summary>
        /// <param name="entry"></param>
        public void NTotalToTotal(IBillCalculatorEntity entry)
        {
            // Total = getStandardMoney(NTotal).
            entry.Total = this.getStandardMoney(entry.NTotal);
            
            // The Max bound is converted the same way.
            entry.MaxTotal = this.getStandardMoney(entry.NMaxTotal);
            
            // The Min bound is converted the same way.
            entry.MinTotal = this.getStandardMoney(entry.NMinTotal);

            if (!this.config.Rounding)
            {
                entry.Total = entry.Total.ToTotal();
                entry.MaxTotal = entry.MaxTotal.ToTotal();
                entry.MinTotal = entry.MinTotal.ToTotal();
            }
        }

        /// <summary>
        /// 成交价折后单价改变重新计算单据 折后单价,本位币含税折后单价,本位币折后单价,原币折后含税单价,原币折后单价,原币无税单价 ,明细的折后金额.
        /// </summary>
        /// <param name="entry"></param>
        public void PriceChange(IBillCalculatorEntity entry)
        {
            // Defaults are applied before the null check.
            this.InitializeEntry(entry);

            // An empty home list price empties all prices and totals.
            if (!entry.Price.HasValue)
            {
                // Nulls all twelve prices.
                this.ClearPrice(entry);

                // Nulls the main totals and tax amounts.
                this.ClearTotal(entry);
            }
            else
            {
                // A present price recalculates the line through the home list-price handler.
                this.AllPriceChange(entry);
            }

            this.SetAssistantUnit(entry);
        }

        /// <summary>
        /// 成交折前单价转换为折后单价
        /// </summary>
        /// <param name="entry"></param>
        public void PriceToDiscountPrice(IBillCalculatorEntity entry)
        {
            this.State |= NumericState.DiscountPrice;

            // DiscountPrice = Price * Discount, for example 10 * 0.9 = 9.
            entry.DiscountPrice = entry.Price * entry.Discount;

            if (!this.config.Rounding)
            {
                entry.DiscountPrice = entry.DiscountPrice.ToPrice();
            }
        }

        /// <summary>
        /// 函数 更新折后本位单价（含）
        /// </summary>
        /// <param name="entry"></param>
        public void PriceToMPrice(IBillCalculatorEntity entry)
        {
            this.State |= NumericState.MPrice;
            // MPrice = Price * MUnitRate, for example 10 * 12 = 120.
            entry.MPrice = entry.Price * entry.MUnitRate;
            if (!this.config.Rounding)
            {
                entry.MPrice = entry.MPrice.ToPrice();
            }
        }

        /// <summary>
        /// 函数 更新价格（折前无）
        /// </summary>
        /// <param name="entry"></param>
        public void PriceToNPrice(IBillCalculatorEntity entry)
        {
            this.State |= NumericState.NPrice;

            // NPrice = getOriginalMoney(Price).
            entry.NPrice = this.getOriginalMoney(entry.Price);
            if (!this.config.Rounding)
            {
                entry.NPrice = entry.NPrice.ToPrice();
            }
        }

        /// <summary>
        /// 根据单价 数量 更新交易的折后金额
        /// </summary>
        /// <param name="entry"></param>
        public void PriceToTotal(IBillCalculatorEntity entry)
        {
            // Total = Price * Qty, for example 10 * 120 = 1200.
            entry.Total = entry.Price * entry.Qty;
            
            if (!this.config.Rounding)
            {
                entry.Total = entry.Total.ToTotal();
            }
        }

        /// <summary>
        /// 成交数量改变时，转化成单据数量.
        /// </summary>
        /// <param name="entry"></param>
        public void QtyChange(IBillCalculatorEntity entry)
        {
            // This condition is always false, because a value that is null or zero and also not 0
            // cannot exist, so the clear branch never runs.
            if (DecimalExtensions.IsNullOrZero(entry.Qty) && entry.Qty != 0)
            {
                this.ClearQty(entry);
                this.ClearTotal(entry);
            }
            else
            {
                // State is replaced, not combined, so no earlier bit survives and InitializeEntry
                // will not overwrite a zero Qty from MQty.
                this.State = NumericState.Qty;

                // Defaults Rate, Discount, Tax and MUnitRate before the quantity conversions use
                // them.
                this.InitializeEntry(entry);

                // MQty = Qty / MUnitRate; a null Qty clears both quantities.
                this.QtyToMQty(entry);

                // Float quantity refreshed from the edited base quantity.
                this.QtyToFloatQty(entry);

                // Chooses which price or total leads, from the buy/sale calculation rule, and
                // recalculates the line.
                this.AllqtyChange(entry);
            }

            //当金额需要进行取舍时，最后还需要进行一次格式化
            if (this.config.Rounding)
            {
                // This wrapper formats again after the handler, on the same Rounding condition.
                this.FormatPrice(entry);

                this.FormatTotal(entry);

                this.FormatQty(entry);

                this.FormatDiscount(entry);
            }

            this.SetAssistantUnit(entry);
        }
     

        /// <summary>
        /// 将单据交货数量转化为浮动数量。
        /// </summary>
        /// <param name="entry"></param>
        public void QtyToFloatQty(IBillCalculatorEntity entry)
        {
            // Without a float unit, both the float quantity and the rate are cleared.
            if (!(entry.FloatUID > 0))
            {
                entry.FloatUnitRate = entry.FloatQty = null;
                return;
            }

            // A null or zero rate zeroes the rate and both float bounds but leaves FloatQty as it
            // was.
            if (DecimalExtensions.IsNullOrZero(entry.FloatUnitRate))
            {
                entry.MaxFloatQty = entry.MinFloatQty = entry.FloatUnitRate = 0;
            }
            else
            {
                // FloatQty = Qty / FloatUnitRate, for example 24 / 12 = 2.
                entry.FloatQty = entry.Qty / entry.FloatUnitRate;
                if (!this.config.Rounding)
                {
                    entry.FloatQty = entry.FloatQty.ToQty();
                    // The float bounds are formatted but not recomputed from the quantity bounds.
                    entry.MaxFloatQty = entry.MaxFloatQty.ToQty();
                    entry.MinFloatQty = entry.MinFloatQty.ToQty();
                }
            }
        }

        /// <summary>
        /// 函数 用于根据单据数量换算订单数量.
        /// </summary>
        /// <param name="entry"></param>
        public void QtyToMQty(IBillCalculatorEntity entry)
        {
            if (entry.Qty == null)
            {
                entry.Qty = null;
                entry.MQty = null;
                return;
            }

            // Qty is divided by MUnitRate. Example: 36 / 12 gives 3 order units.
            entry.MQty = (entry.Qty / entry.MUnitRate);
            // Formats the order quantity only under per-step rounding.
            if (!this.config.Rounding)
            {
                entry.MQty = entry.MQty.ToQty();
            }
        }

        /// <summary>
        /// 函数 更新原币无税成交金额
        /// </summary>
        /// <param name="entry"></param>
        public void QtyToNTotal(IBillCalculatorEntity entry)
        {
            // NTotal = Qty * NPrice, for example 120 * 10 = 1200; only the main total is set.
            entry.NTotal = entry.Qty * entry.NPrice;
            if (!this.config.Rounding)
            {
                entry.NTotal = entry.NTotal.ToTotal();
            }
        }

        /// <summary>
        /// 暂时没有业务
        /// </summary>
        /// <param name="entry"></param>
        public void SetAssistantUnit(IBillCalculatorEntity entry)
        {
        }

        /// <summary>
        /// 成交税率改变重新计算单据 含税总金额-折后总金额-折后单价-折后本位币单价-原币折后含税单价-折后含税单价-无税价-本位币含税单价-本位币单价-明细的折后金额.
        /// </summary>
        /// <param name="entry"></param>
        public void TaxChange(IBillCalculatorEntity entry)
        {
            // No price is marked, so every tax price can be re-derived.
            this.State = NumericState.None;

            // Tax is defaulted here only when null; a Tax the user entered, including 0, is kept.
            this.InitializeEntry(entry);

            // Without a foreign discounted total only the tax prices change.
            if (entry.NDiscountTotal != null)
            {
                // NTaxTotal = NDiscountTotal * (1 + Tax/100) with the new rate, including the
                // range totals.
                this.NDiscountTotalToNTaxTotal(entry);

                // Home tax totals converted from the foreign ones.
                this.NTaxTotalToTaxTotal(entry);

                // Foreign tax money from the new tax total.
                this.NTaxMoney(entry);

                // Home tax money from the new home tax total.
                this.TaxMoney(entry);
            }

            // Tax prices come from the new tax totals, or from the discounted prices when no
            // totals exist.
            this.CalculateAllTaxPrice(entry);

            //当金额需要进行取舍时，最后还需要进行一次格式化
            if (this.config.Rounding)
            {
                this.FormatPrice(entry);

                this.FormatTotal(entry);

                this.FormatQty(entry);

                this.FormatDiscount(entry);
            }

            this.SetAssistantUnit(entry);
        }

        /// <summary>
        /// 函数 更新折后计税金额
        /// </summary>
        /// <param name="entry"></param>
        public void TaxMoney(IBillCalculatorEntity entry)
        {
            // TaxMoney = TaxTotal - DiscountTotal, for example 1130 - 1000 = 130; any null side
            // gives null.
            entry.TaxMoney = entry.TaxTotal - entry.DiscountTotal;

            // The Max amount comes from the Max totals.
            entry.MaxTaxMoney = entry.MaxTaxTotal - entry.MaxDiscountTotal;

            // The Min amount comes from the Min totals.
            entry.MinTaxMoney = entry.MinTaxTotal - entry.MinDiscountTotal;

            if (!this.config.Rounding)
            {
                entry.TaxMoney = entry.TaxMoney.ToTotal();
                entry.MaxTaxMoney = entry.MaxTaxMoney.ToTotal();
                entry.MinTaxMoney = entry.MinTaxMoney.ToTotal();
            }
        }

        /// <summary>
        /// 函数 更新折后含税价
        /// </summary>
        /// <param name="entry"></param>
        public void TaxPriceChange(IBillCalculatorEntity entry)
        {
            // Only the tax price is marked, and each step below depends on the result of the step
            // before it.
            this.State = NumericState.TaxPrice;

            // Runs without InitializeEntry, so Tax, Discount and MUnitRate must already be set; a
            // null Tax makes every tax-derived value null.
            this.TaxPriceToNTaxPrice(entry);

            // DiscountPrice = TaxPrice / (1 + Tax/100), for example 11.3 / 1.13 = 10.
            this.TaxPriceToDiscountPrice(entry);

            // NDiscountPrice comes from the NTaxPrice set two lines up.
            this.NTaxPriceToNDiscountPrice(entry);

            // DiscountTotal = DiscountPrice * Qty, for example 10 * 120 = 1200.
            this.DiscountPriceToDiscountTotal(entry);

            // MDiscountPrice = DiscountPrice * MUnitRate, for example 10 * 12 = 120.
            this.DiscountPriceToMDiscountPrice(entry);

            // Price = DiscountPrice / Discount; a null or zero Discount gives 0.
            this.DiscountPriceToPrice(entry);

            // NMDiscountPrice = NDiscountPrice * MUnitRate.
            this.NDiscountPriceToNMDiscountPrice(entry);

            // NPrice = NDiscountPrice / Discount.
            this.NDiscountPriceToNPrice(entry);

            // The order quantity is solved from the new discounted total, and nothing happens when
            // MDiscountPrice is zero.
            this.DiscountTotalToMQty(entry);

            // NDiscountTotal converted from the new home discounted total.
            this.DiscountTotalToNDiscountTotal(entry);

            // TaxTotal = DiscountTotal * (1 + Tax/100), unless PriceStyle 2 with an existing
            // NTaxTotal takes the converted value.
            this.DiscountTotalToTaxTotal(entry);

            // Total = DiscountTotal / Discount; a null or zero Discount gives 0.
            this.DiscountTotalToTotal(entry);

            // NMPrice = NMDiscountPrice / Discount, using the NMDiscountPrice set above.
            this.NMDiscountPriceToNMPrice(entry);

            // NTotal = NDiscountTotal / Discount, including the range totals.
            this.NDiscountTotalToNTotal(entry);

            //当金额需要进行取舍时，最后还需要进行一次格式化
            if (this.config.Rounding)
            {
                this.FormatPrice(entry);

                this.FormatTotal(entry);

                this.FormatQty(entry);

                this.FormatDiscount(entry);
            }
        } // public void TaxPriceChange(IBillCalculatorEntity entry)
         
        /// <summary>
        /// 函数 更新折后单价（含）
        /// </summary>
        /// <param name="entry"></param>
        public void TaxPriceToDiscountPrice(IBillCalculatorEntity entry)
        {
            const int taxMoneyNumber = 1;
            const int percentThan = 100;

            this.State |= NumericState.DiscountPrice;
            // DiscountPrice = TaxPrice / (1 + Tax/100), for example 11.3 / 1.13 = 10.
            entry.DiscountPrice = entry.TaxPrice/ (taxMoneyNumber + (entry.Tax / percentThan));
            if (!this.config.Rounding)
            {
                entry.DiscountPrice = entry.DiscountPrice.ToPrice();
            }
        }// public void TaxPriceToDiscountPrice(IBillCalculatorEntity entry)
         
        /// <summary>
        /// 函数 更新原币折后（无）
        /// </summary>
        /// <param name="entry"></param>
        public void TaxPriceToNTaxPrice(IBillCalculatorEntity entry)
        {
            this.State |= NumericState.NTaxPrice;

            // NTaxPrice = getOriginalMoney(TaxPrice).
            entry.NTaxPrice = this.getOriginalMoney(entry.TaxPrice);
            if (!this.config.Rounding)
            {
                entry.NTaxPrice = entry.NTaxPrice.ToPrice();
            }
        }// public void TaxPriceToNTaxPrice(IBillCalculatorEntity entry)

        /// <summary>
        /// 折后含税金额改变重新计算单据 数量-折后金额-折后单价-折后本位币单价-折后本位币含税-原币折后含税-折后含税-无税价-本位币含税-本位币单价-明细的折后金额.
        /// </summary>
        /// <param name="entry"></param>
        public void TaxTotalChange(IBillCalculatorEntity entry)
        {
            // The home total is converted to foreign currency first, so the foreign-led handler
            // can rebuild everything else.
            this.TaxTotalToNTaxTotal(entry);
            // Unlike the other wrappers, this one does not call InitializeEntry and has no
            // clear-on-null branch; AllNTaxTotalChange sets State to None.
            this.AllNTaxTotalChange(entry);
        }

        /// <summary>
        /// 函数 更新折后本位币单价(不含)
        /// </summary>
        /// <param name="entry"></param>
        public void TaxTotalToMTaxPrice(IBillCalculatorEntity entry)
        {
            // Null or zero MQty returns early, except for gifts with no IsPromoGift value.
            if (DecimalExtensions.IsNullOrZero(entry.MQty))
            {
                if (!entry.IsGift || entry.IsPromoGift.HasValue)
                {
                    return;
                }
            }

            // A null or zero home tax total falls back to converting NMTaxPrice.
            if (DecimalExtensions.IsNullOrZero(entry.TaxTotal))
            {
                this.NMTaxPriceToMTaxPrice(entry);
                return;
            }

            // Marked here, so every path below protects MTaxPrice.
            this.State |= NumericState.MTaxPrice;

            if (entry.IsGift && entry.IsPromoGift.IsNullOrZero())
            {
                var promotionType = entry.PromotionType;
                if (promotionType == null || promotionType != 2)
                {
                    entry.MTaxPrice = 0;

                    return;
                }
            }

            // With Tax 0, the settled home order-unit discounted price is copied.
            if (entry.Tax == 0 && this.containState(NumericState.MDiscountPrice))
            {
                entry.MTaxPrice = entry.MDiscountPrice;

                return;
            }

            // With one base unit per order unit, the settled home base-unit tax price is copied.
            if (entry.MUnitRate == 1 && this.containState(NumericState.TaxPrice))
            {
                entry.MTaxPrice = entry.TaxPrice;
                return;
            }

            // With rate 1, the settled foreign order-unit tax price is copied.
            if (entry.Rate == 1 && this.containState(NumericState.NMTaxPrice))
            {
                entry.MTaxPrice = entry.NMTaxPrice;

                return;
            }

            // MTaxPrice = TaxTotal / MQty, for example 1130 / 10 = 113.
            entry.MTaxPrice = entry.TaxTotal / entry.MQty;
            if (!this.config.Rounding)
            {
                entry.MTaxPrice = entry.MTaxPrice.ToPrice();
            }
        }

        /// <summary>
        /// 函数 更新原币折后含税金额
        /// </summary>
        /// <param name="entry"></param>
        public void TaxTotalToNTaxTotal(IBillCalculatorEntity entry)
        {
            // NTaxTotal = getOriginalMoney(TaxTotal); only the main total is converted.
            entry.NTaxTotal = this.getOriginalMoney(entry.TaxTotal);
            
            if (!this.config.Rounding)
            {
                entry.NTaxTotal = entry.NTaxTotal.ToTotal();
            }
        }

        /// <summary>
        /// 函数 更新本位币折后原币单价.
        /// </summary>
        /// <param name="entry"></param>
        public void TaxTotalToTaxPrice(IBillCalculatorEntity entry)
        {
            // Null or zero Qty returns early, except for gifts with no IsPromoGift value.
            if (DecimalExtensions.IsNullOrZero(entry.Qty))
            {
                if (!entry.IsGift || entry.IsPromoGift.HasValue)
                {
                    return;
                }
            }
            // A null or zero home tax total falls back to converting NTaxPrice.
            if (DecimalExtensions.IsNullOrZero(entry.TaxTotal))
            {
                this.NTaxPriceToTaxPrice(entry);
                return;
            }

            // Marked here, so every path below protects TaxPrice.
            this.State |= NumericState.TaxPrice;

            if (entry.IsGift && entry.IsPromoGift.IsNullOrZero())
            {
                var promotionType = entry.PromotionType;
                if (promotionType == null || promotionType != 2)
                {
                    entry.TaxPrice = 0;

                    return;
                }
            }

            // With Tax 0, the settled home base-unit discounted price is copied.
            if (entry.Tax == 0 && this.containState(NumericState.DiscountPrice))
            {
                entry.TaxPrice = entry.DiscountPrice;

                return;
            }

            // With one base unit per order unit, the settled home order-unit tax price is copied.
            if (entry.MUnitRate == 1 && this.containState(NumericState.MTaxPrice))
            {
                entry.TaxPrice = entry.MTaxPrice;

                return;
            }

            // With rate 1, the settled foreign base-unit tax price is copied.
            if (entry.Rate == 1 && this.containState(NumericState.NTaxPrice))
            {
                entry.TaxPrice = entry.NTaxPrice;

                return;
            }

            // TaxPrice = TaxTotal / Qty, for example 1130 / 100 = 11.3.
            entry.TaxPrice = entry.TaxTotal / entry.Qty;
            if (!this.config.Rounding)
            {
                entry.TaxPrice = entry.TaxPrice.ToPrice();
            }
        }

        /// <summary>
        /// 折后含税金额改变重新计算单据 数量-折后金额-折后单价-折后本位币单价-折后本位币含税-原币折后含税-折后含税-无税价-本位币含税-本位币单价-明细的折后金额.
        /// </summary>
        /// <param name="entry"></param>
        public void TotalChange(IBillCalculatorEntity entry)
        {
            // State is not reset here, so bits left by the previous operation still protect prices
            // in AllTotalToPrice.
            this.InitializeEntry(entry);

            // An empty home total empties all prices and totals.
            if (!entry.Total.HasValue)
            {
                // Nulls all twelve prices.
                this.ClearPrice(entry);

                // Nulls the main totals and tax amounts.
                this.ClearTotal(entry);
            }
            else
            {
                // DiscountTotal = Total * Discount, for example 1000 * 0.9 = 900.
                this.TotalToDiscountTotal(entry);

                // Home tax total from the home discounted total.
                this.DiscountTotalToTaxTotal(entry);

                // NTotal = getOriginalMoney(Total).
                this.TotalToNTotal(entry);

                // Foreign discounted total converted from the home one.
                this.DiscountTotalToNDiscountTotal(entry);

                // Foreign tax total converted from the home tax total, as in AllMPriceChange.
                this.TaxTotalToNTaxTotal(entry);

                // Foreign tax money from the foreign totals.
                this.NTaxMoney(entry);

                // Home tax money from the home totals.
                this.TaxMoney(entry);
                // With an order quantity, every unmarked price is divided out of the new totals.
                if (entry.MQty != null)
                {
                    // Derives the prices whose State bits are still clear.
                    this.AllTotalToPrice(entry);
                }
                else if (entry.NMPrice != null)
                {
                    // MQty = Total / MPrice; the branch checks NMPrice, while MPrice is the
                    // divisor.
                    this.TotalToMQty(entry);

                    // Base quantity rebuilt from the solved order quantity.
                    this.MQtyToQty(entry);

                    // Float quantity refreshed from the new base quantity.
                    this.QtyToFloatQty(entry);
                }
            }

            //当金额需要进行取舍时，最后还需要进行一次格式化
            if (this.config.Rounding)
            {
                this.FormatPrice(entry);

                this.FormatTotal(entry);

                this.FormatQty(entry);

                this.FormatDiscount(entry);
            }

            this.SetAssistantUnit(entry);
        }

        /// <summary>
        /// 函数 更新折后金额
        /// </summary>
        /// <param name="entry"></param>
        public void TotalToDiscountTotal(IBillCalculatorEntity entry)
        {
            // DiscountTotal = Total * Discount; only the main total is set.
            entry.DiscountTotal = entry.Total * entry.Discount;
            if (!this.config.Rounding)
            {
                entry.DiscountTotal = entry.DiscountTotal.ToTotal();
            }
        }

        /// <summary>
        /// 函数 更新订单数量
        /// </summary>
        /// <param name="entry"></param>
        public void TotalToMQty(IBillCalculatorEntity entry)
        {
            // Returns without touching MQty when MPrice is null or zero.
            if (DecimalExtensions.IsNullOrZero(entry.MPrice))
            {
                return;
            }

            entry.MQty = entry.Total / entry.MPrice;
            if (!this.config.Rounding)
            {
                // A null quotient becomes 0 after rounding, so MQty is never left null on this
                // path.
                entry.MQty = NumericCalculatorExtensions.ToQty(entry.MQty ?? 0);
            }
        }

        /// <summary>
        /// 函数 更新原币折后金额
        /// </summary>
        /// <param name="entry"></param>
        public void TotalToNTotal(IBillCalculatorEntity entry)
        {
            // Converted with the CID-aware rule: a currency with CID <= 0 leaves the amount
            // unchanged.
            entry.NTotal = this.getOriginalMoney(entry.Total);
            // Formats the converted total only under per-step rounding.
            if (!this.config.Rounding)
            {
                entry.NTotal = entry.NTotal.ToTotal();
            }
        }
        
        /// <summary>
        /// 根据金额和单价计算数量.
        /// </summary>
        /// <param name="entry"></param>
        public void TotalToQty(IBillCalculatorEntity entry)
        {
            // Returns without touching Qty when Price is null or zero.
            if (DecimalExtensions.IsNullOrZero(entry.Price))
            {
                return;
            }

            // Qty = Total / Price, for example 1200 / 10 = 120.
            entry.Qty = entry.Total / entry.Price;
            if (!this.config.Rounding)
            {
                entry.Qty = entry.Qty.ToQty();
            }
        }
    }
}

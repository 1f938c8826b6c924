/*
 * Validates and computes the numeric fields of one imported bill detail row, reading and writing
 * the bill and detail objects only through named property getters and setters. CalculaProcess runs
 * a fixed chain: the values are checked and normalised, the amounts and prices in the entered
 * currency are derived, the floating-unit quantity or rate is derived, MQty is recomputed, the
 * values are then converted into the other currency or copied, and finally the serial-number and
 * invoice checks run. Each step returns a message string, and the first non-empty one stops the
 * chain, so later steps rely on fields the earlier ones wrote into the detail. The remaining
 * members are helpers for digit-count and maximum-value checks, rounding, single-column checks and
 * field formatting, driven by DigitConfigSetting and the Max* limits.
 */
using System;
using System.Text;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.EntityHelper;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Common;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    /// <summary>
    /// Holds no row state of its own apart from billtype, so one instance can process detail rows
    /// one after another as long as billtype is set for the bill being imported.
    /// </summary>
    public class CalculationProcess : Process
    {
        public CalculationProcess(DbContext dbContext, ConfigInfo _configInfo)
            : base(dbContext, _configInfo)
        {
        }
        /// <summary>
        /// Read only by NumericalProcess, where the value 17 lets a unit price be negative. Any
        /// other value requires a price of zero or more.
        /// </summary>
        public int billtype;

        #region 计算商品明细的所有金额、数量等，商品明细包括商品明细和订单明细等
        /// <summary>
        /// 处理 商品明细的金额与数量, 商品明细包括商品明细和订单明细等
        /// </summary>
        /// <typeparam name="T">商品明细的类型</typeparam>
        /// <param name="bill">主单对象</param>
        /// <param name="detail">商品明细对象</param>
        /// <returns></returns>
        public string CalculaProcess<T, U>(T bill, U detail)
        {
            // Each step returns an empty string or null on success. FloatUnitProcess returns null,
            // and string.IsNullOrEmpty treats that the same as an empty string.
            string result = string.Empty;

            // 检查数值
            result = NumericalProcess<U>(detail);
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            // 金额计算
            result = CalculationBaseCurrency<U>(detail);
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            // 浮动单位计算
            result = FloatUnitProcess<U>(detail);
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            // 计算基本单位数量
            decimal qty, multiRate;
            // A missing Qty or MUnitRate falls back to 1, so a row without a unit rate keeps MQty
            // equal to Qty.
            qty = detail.GetDecimalValue("Qty") ?? 1;
            multiRate = detail.GetDecimalValue("MUnitRate") ?? 1;
            // MQty is rewritten from the base quantity Qty only after the base-currency and
            // floating-unit steps have used the entered value, so it stays Qty divided by
            // MUnitRate. For example, a Qty of 12 with a rate of 6 gives 2.
            detail.SetPropertyValue("MQty", AssistantUnit(multiRate, qty));
            // 本币到原币的转换
            result = CalculationCurrentCurrency<T, U>(bill, detail);
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            // 严密序列号商品特殊处理
            result = ProductWithSerialNumberQtyCheck(detail);
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }

            // 未开票数
            result = InvoiceMoneyCalc<T, U>(bill, detail);
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            return string.Empty;
        }
        #endregion

        #region 检查金额数量是否合法
        /// <summary>
        /// 检查数值
        /// </summary>
        /// <typeparam name="T">商品明细对象</typeparam>
        /// <param name="detail">商品明细</param>
        /// <returns></returns>
        public string NumericalProcess<T>(T detail)
        {
            // Missing fields are replaced by the DefaultNumberValue.PI marker, and the checks
            // below compare against it to tell "not filled" apart from a real zero.
            decimal tax, discount, price, qty;
            tax = detail.GetDecimalValue("Tax") ?? DefaultNumberValue.PI;
            discount = detail.GetDecimalValue("Discount") ?? DefaultNumberValue.PI;
            price = detail.GetDecimalValue("NMPrice") ?? DefaultNumberValue.PI;
            qty = detail.GetDecimalValue("MQty") ?? DefaultNumberValue.PI;
            decimal taxFloat;
            // Tax is entered as a percentage and converted to a fraction for the later
            // calculations. For example, 13 becomes 0.13.
            taxFloat = tax / 100;
            StringBuilder sb = new StringBuilder();
            if (price.Equals(DefaultNumberValue.PI))
            {
                return sb.AppendFormat("{0}单价, 未填写！", _configInfo.munitname).ToString();//商品价格未填写
            }
            // A negative price is rejected unless billtype is 17. A price of zero passes.
            if (price < 0 && billtype != 17)//出入库
            {
                return sb.AppendFormat("{0}单价, 必须大于等于零！", _configInfo.munitname).ToString();
            }
            if (qty.Equals(DefaultNumberValue.PI))
            {
                return sb.AppendFormat("{0}数量, 未填写！", _configInfo.munitname).ToString();
            }
            // Quantity must be strictly positive. CalculationBaseCurrency and the other
            // calculations later divide by MQty.
            if (qty <= 0)
            {
                return sb.AppendFormat("{0}数量, 必须大于零！", _configInfo.munitname).ToString();
            }
            if (!price.Equals(DefaultNumberValue.PI))
            {
                if (!CheckNumberLength(price, NumberType.Price))
                {
                    return sb.AppendFormat("{0}单价, 小数位数不能大于{1}位！", _configInfo.munitname, GetDigitByType(NumberType.Price)).ToString();
                }
                if (!CheckNumberSize(price, NumberType.Price))
                {
                    return sb.AppendFormat("{0}单价, 不能大于{1}！", _configInfo.munitname, MaxValuePriceQty).ToString();
                }
            }

            if (!qty.Equals(DefaultNumberValue.PI))
            {
                if (!CheckNumberLength(qty, NumberType.Qty))
                {
                    return sb.AppendFormat("{0}数量, 小数位数不能大于{1}位！", _configInfo.munitname, GetDigitByType(NumberType.Qty)).ToString();
                }
                if (!CheckNumberSize(qty, NumberType.Qty))
                {
                    return sb.AppendFormat("{0}数量, 不能大于{1}", _configInfo.munitname, MaxValuePriceQty).ToString();
                }
            }
            // Which of tax and discount may be entered depends on the grid type. Type 3 allows
            // neither, type 2 allows only a discount, type 1 allows only a tax, and type 4
            // requires both.
            switch (UserConfigSetting.Gridtype)
            {
                case 3:
                    if (!discount.Equals(DefaultNumberValue.PI)) return "普通格式下不能填写扣率!";
                    if (!tax.Equals(DefaultNumberValue.PI)) return "普通格式下不能填写税率!";
                    // A discount of 1 leaves the total unchanged, because the calculations
                    // multiply the total by the discount. Tax 0 adds nothing.
                    discount = Decimal.One;
                    tax = 0;
                    taxFloat = 0;
                    break;
                case 2:
                    if (!tax.Equals(DefaultNumberValue.PI))
                        return "折扣格式下不能填写税率!";
                    if (discount.Equals(DefaultNumberValue.PI))
                        return "未填写扣率!";
                    // The discount is a multiplier from 0 up to MaxValueDiscount. For example, 0.9
                    // takes 10% off a total.
                    if (discount < 0 || !CheckNumberSize(discount, NumberType.DiscountRate))
                    {
                        return "扣率必须大于等于0小于等于" + MaxValueDiscount + "！";
                    }

                    if (!CheckNumberLength(discount, NumberType.DiscountRate))
                    {
                        return "扣率小数不能大于" + GetDigitByType(NumberType.DiscountRate) + "位";
                    }
                    tax = 0;
                    taxFloat = 0;
                    break;
                case 1:
                    if (!discount.Equals(DefaultNumberValue.PI))
                        return "税率格式下不能填写扣率!";
                    if (tax.Equals(DefaultNumberValue.PI))
                        return "未填写税率!";
                    // Tax is range-checked as a percentage from 0 to MaxValueTax before being used
                    // as a fraction.
                    if (tax < 0 || !CheckNumberSize(tax, NumberType.Tax))
                    {
                        return "税率必须为大于等于0, 小于等于" + MaxValueTax + "的数字！";
                    }
                    if (!CheckNumberLength(tax, NumberType.Tax))
                    {
                        return "税率小数位数不能大于" + GetDigitByType(NumberType.Tax) + "位";
                    }
                    discount = Decimal.One;
                    break;
                case 4:
                    if (discount.Equals(DefaultNumberValue.PI))
                        return "未填写扣率!";
                    if (tax.Equals(DefaultNumberValue.PI))
                        return "未填写税率!";
                    if (tax < 0 || !CheckNumberSize(tax, NumberType.Tax))
                    {
                        return "税率必须为大于等于0, 小于等于" + MaxValueTax + "的数字！";
                    }
                    if (!CheckNumberLength(tax, NumberType.Tax))
                    {
                        return "税率小数位数不能大于" + GetDigitByType(NumberType.Tax) + "位";
                    }
                    if (discount < 0 || !CheckNumberSize(discount, NumberType.DiscountRate))
                    {
                        return "扣率必须大于等于0小于等于" + MaxValueDiscount + "！";
                    }
                    if (!CheckNumberLength(discount, NumberType.DiscountRate))
                    {
                        return "扣率小数位数不能大于" + GetDigitByType(NumberType.DiscountRate) + "位";
                    }
                    // For type 4, taxFloat keeps the tax/100 value computed at the start, which is
                    // now known to be a filled, in-range number.
                    break;
            }
            // Writes the normalised values back so that the following calculations read Tax,
            // TaxFloat and Discount without rechecking the grid type.
            detail.SetPropertyValue("Tax", tax);
            detail.SetPropertyValue("TaxFloat", taxFloat);
            detail.SetPropertyValue("Discount", discount);
            return string.Empty;
        }
        #endregion

        #region 1) 现在表格明细是原币金额, 没有主币金额的时候

        /// <summary>
        /// 计算单据明细(无需货币转换, 单据货币和本币是同一货币)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="detail"></param>
        public string CalculationBaseCurrency<T>(T detail)
        {
            // Works entirely in the currency of the entered unit price, using the N-prefixed
            // fields. Missing inputs become 0, except MUnitRate, which becomes 1.
            decimal mdiscountPrice = 0;
            decimal mtaxPrice = 0;
            decimal qty = 0;
            decimal nprice = 0;
            decimal ndiscountPrice = 0;
            decimal ntaxPrice = 0;
            decimal ntotal = 0;
            decimal ndiscountTotal = 0;
            decimal ntaxMoney = 0;
            decimal ntaxTotal = 0;
            decimal nmPrice = detail.GetDecimalValue("NMPrice") ?? 0;
            decimal mQty = detail.GetDecimalValue("MQty") ?? 0;
            decimal discount = detail.GetDecimalValue("Discount") ?? 0;
            decimal tax = detail.GetDecimalValue("TaxFloat") ?? 0;
            decimal mUnitRate = detail.GetDecimalValue("MUnitRate") ?? 1;
            // Worked example: NMPrice 10, MQty 3, Discount 0.9 and TaxFloat 0.13 give NTotal 30,
            // NDiscountTotal 27, NTaxMoney 3.51 and NTaxTotal 30.51.
            ntotal = (nmPrice * mQty).ToTotal();
            ndiscountTotal = (ntotal * discount).ToTotal();
            ntaxMoney = (ndiscountTotal * tax).ToTotal();

            ntaxTotal = (ndiscountTotal + ntaxMoney).ToTotal();
            // The per-entered-unit prices come from the rounded totals divided by MQty. In the
            // example this gives 27/3 = 9 and 30.51/3 = 10.17. The step depends on
            // NumericalProcess having rejected an MQty of zero, because decimal division by zero
            // throws.
            mdiscountPrice = (ndiscountTotal / mQty).ToPrice();
            mtaxPrice = (ntaxTotal / mQty).ToPrice();
            // All limit checks run before any property is written, so a row that fails here is
            // left as this method found it.
            if (ntotal > MaxValueTotal)
            {
                return string.Format("金额{0}过大, 请修改'单价'或'数量'后重试!", ntotal.ToTotalDiaplay());
            }
            if (mdiscountPrice > MaxValuePriceQty)
            {
                return string.Format("折后单价{0}过大, 请修改'单价'或'扣率'后重试!", mdiscountPrice.ToPriceDisplay());
            }
            if (ntaxMoney > MaxValueTotal)
            {
                return string.Format("税额过大{0}过大, 请修改'单价'或'数量'后重试!", ntaxMoney.ToTotalDiaplay());
            }
            if (ntaxTotal > MaxValueTotal)
            {
                return string.Format("价税合计过大{0}过大, 请修改'单价'或'数量'后重试!", ntaxTotal.ToTotalDiaplay());
            }
            if (mtaxPrice > MaxValuePriceQty)
            {
                return string.Format("含税单价{0}过大, 请修改'单价'后重试!", mtaxPrice.ToPriceDisplay());
            }
            // With a unit rate of 1 the entered unit is the base unit, so the base-unit quantity
            // and prices equal the entered ones.
            if (decimal.Equals(mUnitRate, decimal.One))
            {
                qty = mQty;
                nprice = nmPrice;
                ndiscountPrice = mdiscountPrice;
                ntaxPrice = mtaxPrice;
                detail.SetPropertyValue("NMDiscountPrice", mdiscountPrice);
                detail.SetPropertyValue("NMTaxPrice", mtaxPrice);
                detail.SetPropertyValue("Qty", qty);
                detail.SetPropertyValue("NPrice", nprice);
                detail.SetPropertyValue("NDiscountPrice", ndiscountPrice);
                detail.SetPropertyValue("NTaxPrice", ntaxPrice);
                detail.SetPropertyValue("NTotal", ntotal);
                detail.SetPropertyValue("NDiscountTotal", ndiscountTotal);
                detail.SetPropertyValue("NTaxMoney", ntaxMoney);
                detail.SetPropertyValue("NTaxTotal", ntaxTotal);
                return string.Empty;
            }
            // With a unit rate, the base quantity is MQty times MUnitRate. For example, MQty 3 at
            // a rate of 12 gives Qty 36, and NPrice is then NTotal/Qty, which is 30/36 rounded
            // with ToPrice.
            qty = (mQty * mUnitRate).ToQty();
            if (qty > MaxValuePriceQty)
            {
                return string.Format("基本单位数量{0}过大, 请修改'数量'或'单位换算率'后重试!", ntaxTotal.ToTotalDiaplay());
            }
            nprice = (ntotal / qty).ToPrice();
            // The base-unit discounted and tax-inclusive prices are derived from the rounded
            // NPrice rather than from the totals. Their products with Qty may therefore differ
            // slightly from NDiscountTotal and NTaxTotal.
            ndiscountPrice = (nprice * discount).ToPrice();
            if (qty > MaxValuePriceQty)
            {
                return string.Format("基本单位折后单价{0}过大, 请修改'单价'或'单位换算率'或'扣率'后重试!", ntaxTotal.ToTotalDiaplay());
            }
            ntaxPrice = (ndiscountPrice * (1 + tax)).ToPrice();
            // The NM* prices are per entered unit (divided by MQty), while NPrice, NDiscountPrice
            // and NTaxPrice are per base unit (divided by Qty). The totals are the same in both
            // views.
            detail.SetPropertyValue("NMDiscountPrice", mdiscountPrice);
            detail.SetPropertyValue("NMTaxPrice", mtaxPrice);
            detail.SetPropertyValue("Qty", qty);
            detail.SetPropertyValue("NPrice", nprice);
            detail.SetPropertyValue("NDiscountPrice", ndiscountPrice);
            detail.SetPropertyValue("NTaxPrice", ntaxPrice);
            detail.SetPropertyValue("NTotal", ntotal);
            detail.SetPropertyValue("NDiscountTotal", ndiscountTotal);
            detail.SetPropertyValue("NTaxMoney", ntaxMoney);
            detail.SetPropertyValue("NTaxTotal", ntaxTotal);
            return string.Empty;
        }

        #endregion

        #region 2) 现在表格明细是原币金额, 没有主币金额的时候, 需要转换成本币金额

        /// <summary>
        /// 计算单据明细
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="detail"></param>
        /// <param name="bill"></param>
        /// <param name="calcType"></param>
        public string CalculationCurrentCurrency<T, U>(T bill, U detail, CalcType calcType)
        {
            // Converts the computed amounts into the other currency using the bill's rate. The
            // multiply-or-divide direction comes from calcType. Rate and MPrice are read from the
            // bill object and MQty, Discount, TaxFloat and MUnitRate from the detail, and each
            // falls back to 1 when missing.
            decimal mdiscountPrice = 0;
            decimal mtaxPrice = 0;
            decimal qty = 0;
            decimal mPrice = 0;
            decimal mDiscountPrice = 0;
            decimal mTaxPrice = 0;
            decimal ntotal = 0;
            decimal ndiscountTotal = 0;
            decimal ntaxMoney = 0;
            decimal ntaxTotal = 0;
            decimal mTotal = 0;
            decimal mDiscountTotal = 0;
            decimal mTaxMoney = 0;
            decimal mTaxTotal = 0;
            // Each input falls back to 1 here, unlike CalculationBaseCurrency, which falls back to
            // 0.
            decimal nmPrice = detail.GetDecimalValue("NMPrice") ?? decimal.One;
            decimal currencyRate = bill.GetDecimalValue("Rate") ?? decimal.One;
            decimal price = bill.GetDecimalValue("MPrice") ?? decimal.One;
            decimal mqty = detail.GetDecimalValue("MQty") ?? decimal.One;
            decimal discount = detail.GetDecimalValue("Discount") ?? decimal.One;
            decimal taxFloat = detail.GetDecimalValue("TaxFloat") ?? decimal.One;
            decimal muintRate = detail.GetDecimalValue("MUnitRate") ?? decimal.One;
            // Only CalcType.OC_Multiplication multiplies by the rate, and any other value divides.
            // For example, a total of 30 at a rate of 3 becomes 90 when multiplying or 10 when
            // dividing.
            Func<decimal, decimal> convert = (decimal origin) =>
            {
                if (calcType == CalcType.OC_Multiplication)
                {
                    return origin * currencyRate;
                }
                return origin / currencyRate;
            };
            // The totals are recomputed from NMPrice and MQty instead of reusing the NTotal
            // fields, so this method does not depend on CalculationBaseCurrency having run.
            mTotal = (nmPrice * mqty).ToTotal();
            mDiscountTotal = (mTotal * discount).ToTotal();
            mTaxMoney = (mDiscountTotal * taxFloat).ToTotal();
            // mTaxTotal is converted and rounded on its own rather than added from the converted
            // parts. The written TaxTotal can therefore differ by a rounding unit from
            // DiscountTotal plus TaxMoney.
            mTaxTotal = mDiscountTotal + mTaxMoney;
            // 本币
            ntotal = convert(mTotal).ToTotal();
            ndiscountTotal = convert(mDiscountTotal).ToTotal();
            ntaxMoney = convert(mTaxMoney).ToTotal();
            ntaxTotal = convert(mTaxTotal).ToTotal();
            // 计算本币单价
            price = (ntotal / mqty).ToPrice();
            mdiscountPrice = (ndiscountTotal / mqty).ToPrice();
            mtaxPrice = (ntaxTotal / mqty).ToPrice();

            if (mdiscountPrice > MaxValuePriceQty)
            {
                return string.Format("折后单价{0}过大, 请修改'单价'或'扣率'后重试!", mdiscountPrice.ToPriceDisplay());
            }
            if (mtaxPrice > MaxValuePriceQty)
            {
                return string.Format("含税单价{0}过大, 请修改'单价'后重试!", mtaxPrice.ToPriceDisplay());
            }
            if (ntotal > MaxValueTotal)
            {
                return string.Format("金额{0}过大, 请修改'单价'或'数量'后重试!", ntotal.ToTotalDiaplay());
            }
            if (ntaxMoney > MaxValueTotal)
            {
                return string.Format("税额过大{0}过大, 请修改'单价'或'数量'后重试!", ntaxMoney.ToTotalDiaplay());
            }
            if (ntaxTotal > MaxValueTotal)
            {
                return string.Format("价税合计过大{0}过大, 请修改'单价'或'数量'后重试!", ntaxTotal.ToTotalDiaplay());
            }
            // Same shortcut as in CalculationBaseCurrency: with a unit rate of 1, the base-unit
            // values equal the per-entered-unit values.
            if (decimal.Equals(muintRate, decimal.One))
            {
                qty = mqty;
                mPrice = price;
                mDiscountPrice = mdiscountPrice;
                mTaxPrice = mtaxPrice;
                detail.SetPropertyValue("MDiscountPrice", mdiscountPrice);
                detail.SetPropertyValue("MTaxPrice", mtaxPrice);
                detail.SetPropertyValue("Qty", qty);
                detail.SetPropertyValue("Price", mPrice);
                detail.SetPropertyValue("DiscountPrice", mDiscountPrice);
                detail.SetPropertyValue("TaxPrice", mTaxPrice);
                detail.SetPropertyValue("Total", ntotal);
                detail.SetPropertyValue("DiscountTotal", ndiscountTotal);
                detail.SetPropertyValue("TaxMoney", ntaxMoney);
                detail.SetPropertyValue("TaxTotal", ntaxTotal);
                return string.Empty;
            }
            // Base quantity and base-unit prices follow the same derivation as the base-currency
            // path, but start from the converted total.
            qty = (mqty * muintRate).ToQty();
            if (qty > MaxValuePriceQty)
            {
                return string.Format("基本单位数量{0}过大, 请修改'数量'或'单位换算率'后重试!", ntaxTotal.ToTotalDiaplay());
            }
            mPrice = (ntotal / qty).ToPrice();
            mDiscountPrice = (mPrice * discount).ToPrice();
            if (qty > MaxValuePriceQty)
            {
                return string.Format("基本单位折后单价{0}过大, 请修改'单价'或'单位换算率'或'扣率'后重试!", ntaxTotal.ToTotalDiaplay());
            }
            mTaxPrice = (mDiscountPrice * (1 + taxFloat)).ToPrice();
            // Writes the unprefixed fields, which are the converted counterparts of the N-prefixed
            // fields written by CalculationBaseCurrency.
            detail.SetPropertyValue("MDiscountPrice", mdiscountPrice);
            detail.SetPropertyValue("MTaxPrice", mtaxPrice);
            detail.SetPropertyValue("Qty", qty);
            detail.SetPropertyValue("Price", mPrice);
            detail.SetPropertyValue("DiscountPrice", mDiscountPrice);
            detail.SetPropertyValue("TaxPrice", mTaxPrice);
            detail.SetPropertyValue("Total", ntotal);
            detail.SetPropertyValue("DiscountTotal", ndiscountTotal);
            detail.SetPropertyValue("TaxMoney", ntaxMoney);
            detail.SetPropertyValue("TaxTotal", ntaxTotal);
            return string.Empty;
        }
        #endregion

        #region 计算各个金额  未处理基本单位数量, 基本单位折后单价, 基本单位单价
        /// <summary>
        /// 计算各个金额
        /// </summary>
        /// <param name="calcType">计算金额的方式</param>
        /// <param name="price">单价</param>
        /// <param name="qty">数量</param>
        /// <param name="rate">汇率</param>
        /// <returns></returns>
        public decimal ComputeTotal(CalcType calcType, decimal price, decimal qty, decimal rate)
        {
            // Only OC_Division and OC_Multiplication are handled; any other CalcType returns 0.
            // Example: price 5, qty 4 and rate 2 give 10 when dividing and 40 when multiplying.
            decimal total = 0;
            switch (calcType)
            {
                case CalcType.OC_Division:
                    total = (((price * qty) / rate)).ToTotal();
                    break;
                case CalcType.OC_Multiplication:
                    total = ((price * qty) * rate).ToTotal();
                    break;
            }
            return total;
        }
        #endregion

        #region 浮动单位

        /// <summary>
        /// 浮动单位处理
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="detail"></param>
        public string FloatUnitProcess<T>(T detail)
        {
            // Either the floating-unit quantity or the floating-unit rate is taken as entered, and
            // the other is derived from the base quantity Qty.
            decimal qty, floatQty, floatUnitRate;
            int floatUID = detail.GetIntValue("FloatUID") ?? 0;
            qty = detail.GetDecimalValue("Qty") ?? 0;
            floatQty = detail.GetDecimalValue("FloatQty") ?? DefaultNumberValue.PI;
            floatUnitRate = detail.GetDecimalValue("FloatUnitRate") ?? decimal.Zero;
            // A floating-unit quantity is only accepted when FloatUID is set. A missing FloatUID
            // counts as 0.
            if (floatUID == 0 && !floatQty.Equals(DefaultNumberValue.PI))
            {
                return "商品没有浮动单位, 不能填写浮动单位数量!";
            }
            // When no quantity was entered, it is derived as Qty divided by the rate, or 0 when
            // the rate is 0. For example, Qty 24 at rate 6 gives FloatQty 4.
            if (floatQty.Equals(DefaultNumberValue.PI))
            {
                floatQty = floatUnitRate.Equals(decimal.Zero) ? 0 : qty / floatUnitRate;
                floatQty = floatQty.ToQty();
            }
            else
            {
                if (floatQty < decimal.Zero)
                {
                    return "浮动单位数量必须大于等于零!";
                }
                // An entered quantity of zero clears the rate, so no division by zero takes place.
                if (floatQty.Equals(decimal.Zero))
                {
                    floatUnitRate = Decimal.Zero;
                }
                else
                {
                    if (!CheckNumberLength(floatQty, NumberType.Qty))
                    {
                        return "浮动单位数量小数位数不能大于" + GetDigitByType(NumberType.Qty) + "位";
                    }
                    if (!CheckNumberSize(floatQty, NumberType.Qty))
                    {
                        return "浮动单位数量过大, 请确认后重试!";
                    }
                    // An entered non-zero quantity sets the rate instead. For example, Qty 24 with
                    // FloatQty 4 gives a rate of 6, rounded with ToExchangeRate.
                    floatUnitRate = (qty / floatQty).ToExchangeRate();
                }
            }
            // This check repeats on the final value so that a derived quantity, for example from a
            // very small rate, is also bounded.
            if (!CheckNumberSize(floatQty, NumberType.Qty))
            {
                return "浮动单位数量计算值过大, 请调整数量和浮动换算率后重试!";
            }
            detail.SetPropertyValue("FloatQty", floatQty);
            detail.SetPropertyValue("FloatUnitRate", floatUnitRate);
            // Returns null rather than an empty string on success. CalculaProcess uses
            // string.IsNullOrEmpty, so both mean success there.
            return null;
        }
        #endregion

        #region 计算辅助单位数量及金额
        /// <summary>
        /// 辅助单位数量及金额
        /// </summary>
        /// <param name="rate">数量单位换算率</param>
        /// <param name="qty">数量</param>
        /// <returns></returns>
        public decimal AssistantUnit(decimal rate, decimal qty)
        {
            // Returns the quantity expressed in the larger unit, rounded with ToQty. A rate of
            // zero makes the decimal division throw.
            return (qty / rate).ToQty();
        }
        #endregion

        #region 计算本币转换成原币
        public string CalculationCurrentCurrency<T, U>(T bill, U detail)
        {
            // When IsStandardMoney is true, the converted fields are copies of the already
            // computed N-prefixed fields and no rate is applied. A missing flag counts as false.
            bool isWithStandardCurrency = bill.GetBoolValue("IsStandardMoney") ?? false;
            // The bill's calcType value selects the direction both for MPrice here and, after the
            // cast below, for all amounts in the three-argument overload.
            int calcType = bill.GetIntValue("calcType") ?? 0;
            if (isWithStandardCurrency)
            {
                ProcessWhenOriginalCurrencyIsStandardMoney<U>(detail);
            }
            else
            {
                decimal nPrice = detail.GetDecimalValue("NMPrice") ?? decimal.One;
                decimal currencyRate = bill.GetDecimalValue("Rate") ?? decimal.One;
                // 按 原币价格 处理
                switch (calcType)
                {
                    // The value 0 divides the price by the rate and 1 multiplies it. For any other
                    // value, MPrice is left unchanged. MPrice is stored here without rounding.
                    case 0:
                        detail.SetPropertyValue("MPrice", nPrice / currencyRate);
                        break;
                    case 1:
                        detail.SetPropertyValue("MPrice", nPrice * currencyRate);
                        break;
                }
                return CalculationCurrentCurrency(bill, detail, (CalcType)calcType);
            }
            return string.Empty;
        }

        public void ProcessWhenOriginalCurrencyIsStandardMoney<U>(U detail)
        {
            // Copies each N-prefixed field into its unprefixed counterpart as it is, so it must
            // run after CalculationBaseCurrency has filled those fields.
            detail.SetPropertyValue("MPrice", detail.GetDecimalValue("NMPrice"));
            detail.SetPropertyValue("MDiscountPrice", detail.GetDecimalValue("NMDiscountPrice"));
            detail.SetPropertyValue("MTaxPrice", detail.GetDecimalValue("NMTaxPrice"));
            detail.SetPropertyValue("Price", detail.GetDecimalValue("NPrice"));
            detail.SetPropertyValue("DiscountPrice", detail.GetDecimalValue("NDiscountPrice"));
            detail.SetPropertyValue("TaxPrice", detail.GetDecimalValue("NTaxPrice"));
            detail.SetPropertyValue("Total", detail.GetDecimalValue("NTotal"));
            detail.SetPropertyValue("DiscountTotal", detail.GetDecimalValue("NDiscountTotal"));
            detail.SetPropertyValue("TaxMoney", detail.GetDecimalValue("NTaxMoney"));
            detail.SetPropertyValue("TaxTotal", detail.GetDecimalValue("NTaxTotal"));
        }
        #endregion

        #region  明细结算数量检验
        public string CompleteQtyDetailProcess<T>(T detail)
        {
            decimal completeQty, qty;
            // A missing settled quantity is treated as 0, and a missing Qty is also 0. In that
            // case any positive settled quantity fails the upper-bound check.
            completeQty = detail.GetDecimalValue("CompleteQty") ?? DefaultNumberValue.PI;
            qty = detail.GetDecimalValue("Qty") ?? decimal.Zero;
            if (!completeQty.Equals(DefaultNumberValue.PI))
            {
                if (completeQty < decimal.Zero)
                {
                    return "已结算基本单位数量不能小于零";
                }
            }
            else
            {
                completeQty = Decimal.Zero;
            }
            // The settled quantity is compared with the base-unit Qty, so it must run after Qty
            // has been computed.
            if (completeQty > qty)
            {
                return "已结算基本单位数量不能大于基本单位数量!";
            }
            if (!CheckNumberLength(completeQty, NumberType.Qty))
            {
                return "已结算基本单位数量小数不能大于" + GetDigitByType(NumberType.Qty) + "位!";
            }
            if (!CheckNumberSize(completeQty, NumberType.Qty))
            {
                return "已结算基本单位数量过大, 请确认后重试!";
            }
            // Writes back the checked value, which turns a missing entry into an explicit 0.
            // Returns null on success.
            detail.SetPropertyValue("CompleteQty", completeQty);
            return null;
        }
        #endregion

        #region 单据结算金额检验
        public string NCompleteTotalChecker<T>(T bill, bool allowNegative = false)
        {
            decimal mCompleteTotal;
            // This check only validates and never writes to the bill. A missing amount skips every
            // check and is accepted.
            mCompleteTotal = bill.GetDecimalValue("NCompleteTotal") ?? DefaultNumberValue.PI;
            // A negative amount is rejected only when allowNegative is false, which is the
            // default.
            if (!mCompleteTotal.Equals(DefaultNumberValue.PI) && !allowNegative && mCompleteTotal < decimal.Zero)
            {
                return "已结算原币金额不能小于零!";
            }
            if (!mCompleteTotal.Equals(DefaultNumberValue.PI))
            {
                if (!CheckNumberLength(mCompleteTotal, NumberType.Total))
                {
                    return "已结算原币金额小数位数不能大于" + GetDigitByType(NumberType.Total) + "位!";
                }
                if (!CheckNumberSize(mCompleteTotal, NumberType.Total))
                {
                    return "已结算原币金额过大!";
                }
            }
            return null;
        }
        #endregion

        #region 严密序列号商品数量检查
        /// <summary>
        /// 严密序列号商品数量检查
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="detail"></param>
        /// <returns></returns>
        public string ProductWithSerialNumberQtyCheck<T>(T detail)
        {
            // Rows without serial-number control, or without the flag set, pass without checking
            // the quantity.
            bool isControl = detail.GetBoolValue("ifSerialNumberControl") ?? false;
            decimal mQty;
            mQty = detail.GetDecimalValue("MQty") ?? decimal.Zero;
            if (!isControl)
            {
                return string.Empty;
            }
            // Convert.ToInt32 rounds to the nearest integer, so the comparison fails for any
            // fractional MQty. For example, 2.5 rounds to 2, which differs from 2.5 and returns
            // the error.
            decimal length = Convert.ToInt32(mQty);
            if (!length.Equals(mQty))
            {
                return "严密序列号商品基本单位数量必须为整数!";
            }
            return string.Empty;
        }
        #endregion

        #region 未开票数计算
        public string InvoiceMoneyCalc < T, U>(T bill, U detail)
        {
            decimal invoiceQty, taxPrice, invoiceMoney, invoiceMoney2;
            bool isWithStandardCurrency;
            decimal currencyRate;
            // Works in one of two modes. Without NInvoiceMoney, the amount is derived from
            // InvoiceQty and NTaxPrice. With it, both values are checked for consistency.
            invoiceQty = detail.GetDecimalValue("InvoiceQty") ?? DefaultNumberValue.PI;
            taxPrice = detail.GetDecimalValue("NTaxPrice") ?? decimal.Zero;
            invoiceMoney = detail.GetDecimalValue("NInvoiceMoney") ?? DefaultNumberValue.PI;
            invoiceMoney2 = decimal.Zero;
            isWithStandardCurrency = bill.GetBoolValue("IsStandardMoney") ?? false;
            currencyRate = bill.GetDecimalValue("Rate") ?? decimal.One;
            if (invoiceMoney.Equals(DefaultNumberValue.PI))
            {
                if (!invoiceQty.Equals(DefaultNumberValue.PI))
                {
                    if (invoiceQty < decimal.Zero)
                    {
                        return "已开票数量不能小于零!";
                    }
                }
                if (invoiceQty.Equals(DefaultNumberValue.PI))
                {
                    invoiceQty = 0;
                }
                // The derived amount is the invoiced quantity times the base-unit tax-inclusive
                // price. For example, InvoiceQty 3 at NTaxPrice 10.17 gives 30.51, and a missing
                // quantity gives 0.
                invoiceMoney = (invoiceQty * taxPrice).ToTotal();
            }
            else
            {
                if (invoiceQty.Equals(DefaultNumberValue.PI))
                {
                    invoiceQty = Decimal.Zero;
                    if (!invoiceMoney.Equals(DefaultNumberValue.PI))
                    {
                        return "请填写开票数量!";
                    }
                    invoiceMoney = Decimal.Zero;
                }
                else
                {
                    // When both values are given, they must be non-negative and either both zero
                    // or both non-zero.
                    if (invoiceMoney < decimal.Zero)
                    {
                        return "已开票原币金额不能小于零!";
                    }
                    if (invoiceQty < decimal.Zero)
                    {
                        return "已开票数量不能小于零!";
                    }
                    if (invoiceMoney > decimal.Zero && invoiceQty == decimal.Zero)
                    {
                        return "开票金额不为零时, 开票数量不能为零!";
                    }
                    if (invoiceQty > decimal.Zero && invoiceMoney == decimal.Zero)
                    {
                        return "开票数量不为零时, 开票金额不能为零!";
                    }
                }
            }
            // The converted invoice amount follows the bill's currency settings. With
            // IsStandardMoney it is an unchanged copy, and otherwise it uses the bill's calcType.
            // For example, 30.51 at rate 3 gives 10.17 when dividing or 91.53 when multiplying.
            if (isWithStandardCurrency)
            {
                invoiceMoney2 = invoiceMoney;
            }
            else
            {
                // When calcType matches neither member, invoiceMoney2 keeps its initial 0.
                switch ((CalcType)(bill.GetIntValue("calcType") ?? 0))
                {
                    case CalcType.OC_Division:
                        invoiceMoney2 = (invoiceMoney / currencyRate).ToTotal();
                        break;
                    case CalcType.OC_Multiplication:
                        invoiceMoney2 = (invoiceMoney * currencyRate).ToTotal();
                        break;
                }
            }
            // All three fields are written together, so a missing quantity or amount in the first
            // mode is stored as 0 and the derived amount.
            detail.SetPropertyValue("NInvoiceMoney", invoiceMoney);
            detail.SetPropertyValue("InvoiceMoney", invoiceMoney2);
            detail.SetPropertyValue("InvoiceQty", invoiceQty);
            return null;
        }
        #endregion

        #region 判断自然数小数位数， 如65.0000返回true, 65.1000返回true，65.0010返回fasle
        /// <summary>
        /// 判断自然数小数位数， 如65.0000返回true, 65.1000返回true，65.0010返回fasle
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        public bool checkDecimalFractionLen(decimal num, int len)
        {
            // Counts the significant decimal places by scanning the text from the end. Trailing
            // zeros are skipped until the first non-zero digit, and every character is counted
            // from there up to the '.'.
            string strNum = num.ToString();

            int decimalNum = 0;//实际小数长度
            bool isZero = false;
            bool isFull = false;

            // Traces: "65.0010" counts 3 places, "65.1000" counts 1 and "65.0000" counts 0. For
            // text with no '.', isFull stays false and the result is true whatever the count.
            for (int i = strNum.Length - 1; i > 0; i--)
            {
                if (strNum[i] != '0' || isZero == true)
                {

                    if (strNum[i] == '.')
                    {
                        isFull = true;
                        break;
                    }

                    decimalNum++;
                    isZero = true;
                }
            }
            if (decimalNum > len && isFull)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 判断数字的整数部分是否超过规定的长度
        /// </summary>
        /// <param name="num"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        public bool CheckIntegerLen(decimal num, int len)
        {
            // Returns true when the integer part is too long, not when it fits. For example,
            // 12345.6 with len 4 returns true. A leading minus sign counts as a character.
            string strNum = num.ToString();
            if (strNum.IndexOf('.') == -1 && strNum.Length > len)
            {
                return true;
            }
            else if (strNum.IndexOf('.') != -1 && strNum.Substring(0, strNum.IndexOf('.')).Length > len)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断自然数小数是否符合小数变量设置的位数
        /// </summary>
        /// <param name="num"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool CheckDecimalFractionLenByType(decimal num, NumberType type)
        {
            // Maps each type to its configured rounding digits. NumberType.Tax has no case and
            // falls through to false.
            switch (type)
            {
                case NumberType.Qty:
                    return checkDecimalFractionLen(num, TelriDor.Web.Config.DigitConfigSetting.GetRountDigit(TelriDor.DigitType.Qty));
                case NumberType.Price:
                    return checkDecimalFractionLen(num, TelriDor.Web.Config.DigitConfigSetting.GetRountDigit(TelriDor.DigitType.Price));
                case NumberType.DiscountRate:
                    return checkDecimalFractionLen(num, TelriDor.Web.Config.DigitConfigSetting.GetRountDigit(TelriDor.DigitType.Discount));
                case NumberType.Total:
                    return checkDecimalFractionLen(num, TelriDor.Web.Config.DigitConfigSetting.GetRountDigit(TelriDor.DigitType.Total));
                case NumberType.ExchangeRate:
                    return checkDecimalFractionLen(num, TelriDor.Web.Config.DigitConfigSetting.GetRountDigit(TelriDor.DigitType.ExchangeRate));

            }
            return false;
        }

        /// <summary>
        /// 判断自然数大小是否正常
        /// </summary>
        /// <param name="num"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool CheckDecimalSizeByType(decimal num, NumberType type)
        {
            // Quantity, price, discount rate and exchange rate are all bounded by MaxValuePriceQty
            // here, and Total by MaxValueTotal. Tax falls through to false.
            switch (type)
            {
                case NumberType.Qty:
                case NumberType.Price:
                case NumberType.DiscountRate:
                case NumberType.ExchangeRate:
                    if (num > MaxValuePriceQty) return false;
                    return true;
                case NumberType.Total:
                    if (num > MaxValueTotal) return false;
                    return true;
            }
            return false;
        }


        #endregion

        #region 数字处理

        /// <summary>
        /// 对1170.008这种带有数字尾巴的进行四舍五入清除尾巴
        /// </summary>
        /// <param name="sor"></param>
        /// <param name="digit"></param>
        /// <returns></returns>
        public decimal Round(decimal sor, int digit)
        {
            // Rounds halves away from zero. For example, 1170.005 with 2 digits becomes 1170.01,
            // and 2.5 with 0 digits becomes 3 rather than 2.
            return Math.Round(sor, digit, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// 价格格式化
        /// </summary>
        /// <param name="sor"></param>
        /// <returns></returns>
        public decimal priceRound(decimal sor)
        {
            return TelriDor.Web.Config.DigitConfigExtension.ToPrice(sor);
        }
        /// <summary>
        /// 金额格式化
        /// </summary>
        /// <param name="sor"></param>
        /// <returns></returns>
        public decimal totalRound(decimal sor)
        {
            return TelriDor.Web.Config.DigitConfigExtension.ToTotal(sor);
        }
        /// <summary>
        /// 数量格式化
        /// </summary>
        /// <param name="sor"></param>
        /// <returns></returns>
        public decimal qtyRound(decimal sor)
        {
            return TelriDor.Web.Config.DigitConfigExtension.ToQty(sor);
        }
        /// <summary>
        /// 扣率格式化
        /// </summary>
        /// <param name="sor"></param>
        /// <returns></returns>
        public decimal discountRound(decimal sor)
        {
            return TelriDor.Web.Config.DigitConfigExtension.ToDiscount(sor);
        }
        /// <summary>
        /// 汇率格式化
        /// </summary>
        /// <param name="sor"></param>
        /// <returns></returns>
        public decimal taxRound(decimal sor)
        {
            return TelriDor.Web.Config.DigitConfigExtension.ToExchangeRate(sor);
        }
        /// <summary>
        /// 判断数字是否为整数
        /// </summary>
        /// <param name="sor"></param>
        /// <returns></returns>
        public bool CheckInt(decimal sor)
        {
            // Convert.ToInt64 rounds to the nearest integer, so any fractional value compares
            // unequal. For example, 3.5 becomes 4 and returns false. Values outside the long range
            // make Convert.ToInt64 throw.
            long val = Convert.ToInt64(sor);
            if (sor.Equals(val))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 字符串转化为数值
        /// </summary>
        /// <param name="sor"></param>
        /// <returns></returns>
        public bool CheckNumbers(string sor, out decimal values)
        {
            // Parses with decimal.TryParse using the current culture. On failure, values is 0 and
            // false is returned.
            return decimal.TryParse(sor, out values);

        }


        #endregion

        #region 按配置处理小数位数转换原币  与金额格式校验
        /// <summary>
        /// 计算小数位数等
        /// </summary>
        /// <param name="nTotal">原币金额</param>
        /// <param name="total">本币金额</param>
        /// <param name="calcType">转换方式 //乘汇率 default 或 Division 除汇率</param>
        /// <param name="currencyRate">汇率</param>
        /// <returns>返回错误原币金额正确为空</returns>
        public string ProcessNTotal(decimal nTotal, out decimal total, TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process.CalcType calcType, decimal currencyRate)
        {
            // The out value is set to zero first because every early return must leave it
            // assigned.
            total = decimal.Zero;
            //原始币别金额检验
            if (nTotal == decimal.Zero)
            {
                return "原币金额不能为空或为零!";
            }
            if (nTotal < decimal.Zero)
            {
                return "原币金额不能小于0!";
            }
            if (!CheckNumberLength(nTotal, NumberType.Total))
            {
                return "原币金额小数位数不能大于" + GetDigitByType(NumberType.Total) + "位!";
            }
            if (!CheckDecimalSizeByType(nTotal, NumberType.Total))
            {
                return "原币金额过大, 请确认后重试!";
            }
            //原币转本币计算金额
            if ((int)calcType == 0)
            {
                total = nTotal / currencyRate;
            }
            else
            {
                total = nTotal * currencyRate;
            }
            total = totalRound(total);
            //本币计算金额格式校验
            if (!CheckDecimalSizeByType(total, NumberType.Total))
            {
                return "本币金额过大, 请调整原币金额后重试!";
            }
            return null;
        }
        /// <summary>
        /// 计算小数位数等
        /// </summary>
        /// <param name="nTotal">原币金额</param>
        /// <param name="total">本币金额</param>
        /// <param name="calcType">转换方式 //乘汇率 default 或 Division 除汇率</param>
        /// <param name="currencyRate">汇率</param>
        /// <returns>返回错误原币金额正确为空</returns>
        public string CalNTotal(decimal nTotal, out decimal total, TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process.CalcType calcType, decimal currencyRate)
        {
            //原币转本币计算金额
            if ((int)calcType == 0)
            {
                total = nTotal / currencyRate;
            }
            else
            {
                total = nTotal * currencyRate;
            }
            total = totalRound(total);
            //本币计算金额格式校验
            if (!CheckDecimalSizeByType(total, NumberType.Total))
            {
                return "本币金额过大, 请调整原币金额后重试!";
            }
            return null;
        }
        #endregion

        #region 单个数值检验
        /// <summary>
        /// 单个数值检验
        /// </summary>
        /// <param name="columnName"></param>
        /// <param name="type"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public string CheckNumberColumn(NumberType type, string value, string columnName = "", bool isRequired = true)
        {
            // When the value is optional, an empty string or exactly "0" is accepted without
            // parsing. Text such as "0.00" still goes on and is rejected as zero unless the type
            // is Tax.
            if (!isRequired && string.IsNullOrEmpty(value)) return null;
            if (!isRequired && value == "0") return null;
            columnName = SetColumnName(type, columnName);
            if (isRequired && string.IsNullOrEmpty(value))
            {
                return "【" + columnName + "】未填写!";
            }
            decimal values;
            values = decimal.Zero;
            if (!CheckNumbers(value, out values))
            {
                return "【" + columnName + "】请输入正确的数字格式!";
            }
            if (values < decimal.Zero)
            {
                return "【" + columnName + "】不能小于零!";
            }
            // Zero is rejected for every type except Tax, so a tax rate of 0 is a valid entry
            // here.
            if (values == decimal.Zero && type != NumberType.Tax)
            {
                return "【" + columnName + "】不能等于零!";
            }
            // Uses the digit setting for this type. For example, "12.345" as a Price fails if two
            // price digits are configured.
            if (!CheckNumberLength(values, type))
            {
                return ("【" + columnName + "】小数不能大于") + GetDigitByType(type) + "位!";
            }
            if (!CheckNumberSize(values, type))
            {
                return ("【" + columnName + "】最大值为") + GetMaxValeByType(type) + "!";
            }
            return null;
        }
        /// <summary>
        /// 单个数值检验
        /// </summary>
        /// <param name="columnName"></param>
        /// <param name="type"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        public string CheckNumberColumn(NumberType type, decimal values, string columnName = "", bool isRequired = true)
        {
            // Unlike the string overload, zero passes only when the value is optional. A required
            // Tax of zero is rejected by the check below.
            if (!isRequired && values == decimal.Zero) return null;
            columnName = SetColumnName(type, columnName);
            if (values <= decimal.Zero)
            {
                return "【" + columnName + "】不能小于等于零!";
            }
            if (!CheckNumberLength(values, type))
            {
                return ("【" + columnName + "】小数不能大于") + GetDigitByType(type) + "位!";
            }
            if (!CheckNumberSize(values, type))
            {
                return ("【" + columnName + "】最大值为") + GetMaxValeByType(type) + "!";
            }
            return null;
        }
        #endregion

        #region 检验小数位是否正确
        /// <summary>
        /// 检验小数位数
        /// </summary>
        /// <param name="value">数值</param>
        /// <param name="length">位数</param>
        /// <returns></returns>
        public bool CheckNumberLength(string value, int length)
        {
            // Counts the characters after the first '.'. Because the index must be above 0, text
            // starting with '.' is treated as having no decimal part. For example, "1.234" with
            // length 2 returns false.
            int index = value.IndexOf('.');
            if (index > 0)
            {
                if ((value.Length - index - 1) > length) return false;
                return true;
            }
            return true;
        }
        /// <summary>
        /// 检验小数位数
        /// </summary>
        /// <param name="value"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool CheckNumberLength(decimal value, NumberType type)
        {
            // Checks value.ToString(), which keeps a decimal's trailing zeros. For example, 1.50m
            // counts as 2 places here, while checkDecimalFractionLen would count 1.
            int length = TelriDor.Web.Config.DigitConfigSetting.GetRountDigit(GetDigitType(type));
            string strValue = value.ToString();
            int index = strValue.IndexOf('.');
            if (index > 0)
            {
                if ((strValue.Length - index - 1) > length) return false;
                return true;
            }
            return true;
        }

        /// <summary>
        /// 检验值不能超过最大值
        /// </summary>
        /// <param name="value"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool CheckNumberSize(decimal value, NumberType type)
        {
            // Only the upper limit for the type is checked here; callers test for negative values
            // themselves.
            if (value > GetMaxValeByType(type)) return false;
            return true;
        }

        /// <summary>
        /// Qty and any type not listed map to DigitType.Qty.
        /// </summary>
        public TelriDor.DigitType GetDigitType(NumberType type)
        {
            TelriDor.DigitType digitType = TelriDor.DigitType.Qty;
            switch (type)
            {
                case NumberType.Price:
                    digitType = TelriDor.DigitType.Price;
                    break;
                case NumberType.Total:
                    digitType = TelriDor.DigitType.Total;
                    break;
                case NumberType.Tax:
                    digitType = TelriDor.DigitType.Tax;
                    break;
                case NumberType.DiscountRate:
                    digitType = TelriDor.DigitType.Discount;
                    break;
                case NumberType.ExchangeRate:
                    digitType = TelriDor.DigitType.ExchangeRate;
                    break;
                default:
                    digitType = TelriDor.DigitType.Qty;
                    break;
            }
            return digitType;
        }
        public int GetDigitByType(NumberType type)
        {
            return TelriDor.Web.Config.DigitConfigSetting.GetRountDigit(GetDigitType(type));
        }

        /// <summary>
        /// These literals have 20 significant digits, which fits within decimal's precision.
        /// MaxValueTotal and MaxValuePriceQty hold the same value.
        /// </summary>
        public readonly decimal MaxValueTotal = 9999999999.9999999999M;
        public readonly decimal MaxValuePriceQty = 9999999999.9999999999M;
        /// <summary>
        /// MaxValueTax is compared against the percentage as entered, before it is divided by 100.
        /// MaxValueDiscount is compared against the multiplier, so a discount of up to 10 times the
        /// total passes.
        /// </summary>
        public readonly decimal MaxValueTax = 99;
        public readonly decimal MaxValueDiscount = 10;
        public readonly decimal MaxValueRate = 9999999999.9999999999M;
        /// <summary>
        /// Total is bounded by MaxValuePriceQty, which equals MaxValueTotal. Types with no case
        /// return 0.
        /// </summary>
        public decimal GetMaxValeByType(NumberType type)
        {
            switch (type)
            {
                case NumberType.Qty:
                case NumberType.Price:
                case NumberType.Total:
                    return MaxValuePriceQty;
                case NumberType.DiscountRate:
                    return MaxValueDiscount;
                case NumberType.Tax:
                    return MaxValueTax;
                case NumberType.ExchangeRate:
                    return MaxValueRate;
            }
            return decimal.Zero;
        }
        /// <summary>
        /// A caller-supplied name is kept. Only an empty or null name is replaced by the default
        /// label for the type, and unknown types get the quantity label.
        /// </summary>
        private string SetColumnName(NumberType type, string columnName)
        {
            if (string.IsNullOrEmpty(columnName))
            {
                switch (type)
                {
                    case NumberType.Qty:
                        columnName = "数量";
                        break;
                    case NumberType.Price:
                        columnName = "价格";
                        break;
                    case NumberType.Total:
                        columnName = "金额";
                        break;
                    case NumberType.Tax:
                        columnName = "税率";
                        break;
                    case NumberType.DiscountRate:
                        columnName = "扣率";
                        break;
                    case NumberType.ExchangeRate:
                        columnName = "汇率";
                        break;
                    default:
                        columnName = "数量";
                        break;
                }
            }
            return columnName;
        }
        /// <summary>
        /// Selects both the configured digit count, through GetDigitType, and the upper bound,
        /// through GetMaxValeByType, for a value being checked.
        /// </summary>
        public enum NumberType
        {
            Qty,
            Price,
            Total,
            DiscountRate,
            Tax,
            ExchangeRate
        }
        #endregion

        /// <summary>
        /// 数字格式化
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="detail"></param>
        public void FormatNumberProcess<T>(T detail)
        {
            // Price fields use FormatPrice, amount fields including both invoice amounts use
            // FormatTotal, and quantity fields use FormatQty. MQty, Tax, Discount and the rates
            // are not passed through any of these formatting calls.
            detail.FormatPrice( "MPrice");
            detail.FormatPrice("NMPrice");
            detail.FormatPrice("MDiscountPrice");
            detail.FormatPrice("NMDiscountPrice");
            detail.FormatPrice("MTaxPrice");
            detail.FormatPrice("NMTaxPrice");
            detail.FormatPrice("Price");
            detail.FormatPrice("NPrice");
            detail.FormatPrice("DiscountPrice");
            detail.FormatPrice("NDiscountPrice");
            detail.FormatPrice("TaxPrice");
            detail.FormatPrice("NTaxPrice");
            detail.FormatTotal("Total");
            detail.FormatTotal("NTotal");
            detail.FormatTotal("DiscountTotal");
            detail.FormatTotal("NDiscountTotal");
            detail.FormatTotal("TaxMoney");
            detail.FormatTotal("NTaxMoney");
            detail.FormatTotal("TaxTotal");
            detail.FormatTotal("NTaxTotal");
            detail.FormatQty("Qty");
            detail.FormatQty("FloatQty");
            detail.FormatQty("InvoiceQty");
            detail.FormatTotal("NInvoiceMoney");
            detail.FormatTotal("InvoiceMoney");
            detail.FormatQty("CompleteQty");
        }
    }

}

/*
 * Validates the numeric columns of imported bill rows and derives their prices, quantities and
 * amounts, reading and writing row and bill fields by name. Each check returns a message for the
 * first problem it meets and an empty or null string otherwise, and callers stop at the first
 * non-empty result. CalculaProcess runs a whole row through its steps in a fixed order, because
 * later steps read fields that earlier ones write. CalculaDetailProcess validates a grid row and
 * passes its price column to a resolved calculator. A missing optional number is replaced by
 * DefaultNumberValue.PI so it can be told apart from zero.
 */
using TelriDor.Web.Core.NumericCalculator;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    using Galbenia.Dependency;
    using TelriDor.DbConnection;
    using TelriDor.Web.CommonModules.EntityHelper;
    using TelriDor.Web.Config;
    using TelriDor.Web.Core.NumericCalculator.AskResponsePrice;
    using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Common;
    using TelriDor.Web.Models.Currency;
    using System;
    using System.Text;

    /// <summary>
    /// 计算处理
    /// </summary>
    public class CalculationProcess : Process
    {
        /// <summary>
        /// Read only by NumericalProcess, where the value 17 lets a negative unit price pass; every
        /// other bill-type test in this class uses _configInfo.billtype instead.
        /// </summary>
        public int billtype;

        /// <summary>
        /// Taken from the container singleton when the object is built. getCalcuatorConfig,
        /// Gift_CalculationDetailCurrency and CalculationDetailCurrency use it to create calculator
        /// objects, passing constructor arguments as anonymous objects.
        /// </summary>
        protected IIocManager IocManager = Galbenia.Dependency.IocManager.Instance;

        /// <summary>
        /// 小计最大金额
        /// </summary>
        public readonly decimal MaxValueTotal = 9999999999.9999999999M;

        /// <summary>
        /// 最大单价或数量
        /// </summary>
        public readonly decimal MaxValuePriceQty = 9999999999.9999999999M;

        /// <summary>
        /// Tax is kept as a percentage, so this caps it at 100. CheckNumberSize rejects a value
        /// equal to its limit, so 99.99 passes and 100 does not.
        /// </summary>
        public readonly decimal MaxValueTax = 100M;

        /// <summary>
        /// Limit for discount rates, which multiply amounts directly: 1 leaves them unchanged and
        /// 0.9 takes off a tenth. Through CheckNumberSize only values below 10 pass.
        /// </summary>
        public readonly decimal MaxValueDiscount = 10M;

        /// <summary>
        /// Returned by GetMaxValeByType for ExchangeRate; it equals the quantity, price and total
        /// limits.
        /// </summary>
        public readonly decimal MaxValueRate = 9999999999.9999999999M;

        /// <summary>
        /// Chooses three things for a value being checked: its decimal-place setting through
        /// GetDigitType, its upper limit through GetMaxValeByType and its default label through
        /// SetColumnName. TranslateRate has no limit case, so GetMaxValeByType gives it zero.
        /// </summary>
        public enum NumberType
        {
            Qty = 0, //数量
            Price = 1, //单价
            Total = 2, //金额
            DiscountRate = 3, //扣率
            Tax = 4, //税率(百分比)
            ExchangeRate = 5, //汇率
            Percentage = 6, //百分比
            TranslateRate = 7, //换算率
        }

        /// <summary>
        /// Passes the database context and import settings to the base Process; the _dbContext and
        /// _configInfo used below come from there.
        /// </summary>
        public CalculationProcess(IDbContext dbContext, ConfigInfo _configInfo) : base(dbContext, _configInfo)
        {

        }

        /// <summary>
        /// Runs a whole imported row through validation and calculation and returns the first error
        /// message, or an empty string when every step passes. The order matters. NumericalProcess
        /// guarantees a positive MQty before any step divides by it and fills TaxFloat.
        /// CalculationBaseCurrency writes Qty and NTaxPrice, FloatUnitProcess reads that Qty, and
        /// InvoiceMoneyCalc reads that NTaxPrice.
        /// </summary>
        public string CalculaProcess<T, U>(T bill, U detail)
        {
            string valid = string.Empty;

            // Besides validating, this writes Tax, TaxFloat and Discount back to the row with the
            // defaults of the current grid type, and the currency steps below multiply by these
            // values.
            valid = NumericalProcess(detail);

            if (!string.IsNullOrEmpty(valid))
            {
                return valid;
            }

            // Computes the original-currency amounts and prices. The float-unit step and the MQty
            // rewrite below depend on the base quantity it stores in Qty.
            valid = CalculationBaseCurrency(detail);

            if (!string.IsNullOrEmpty(valid))
            {
                return valid;
            }

            // FloatUnitProcess returns null on success, which the IsNullOrEmpty test treats the
            // same as an empty string.
            valid = FloatUnitProcess(detail);

            if (!string.IsNullOrEmpty(valid))
            {
                return valid;
            }

            //计算无换算率商品辅助数量
            var mqty = detail.GetDecimalValue("Qty") ?? 1;
            // A missing rate reads as 1, leaving MQty equal to Qty.
            var munitrate = detail.GetDecimalValue("MUnitRate") ?? 1;
            // This runs after the base-currency step has written the base quantity Qty, so MQty
            // is rewritten from it and stays Qty divided by MUnitRate.
            detail.SetPropertyValue("MQty", AssistantUnit(munitrate, mqty));

            // Derives the local-currency fields from the MQty just rewritten, the TaxFloat and
            // Discount set by NumericalProcess, and the bill's Rate and calcType. When the bill is
            // in the standard currency it copies the original-currency fields instead.
            valid = CalculationCurrentCurrency(bill, detail);

            if (!string.IsNullOrEmpty(valid))
            {
                return valid;
            }

            // Only rows flagged IfSerial are checked; their MQty must be a whole number.
            valid = ProductWithSerialNumberQtyCheck(detail);

            if (!string.IsNullOrEmpty(valid))
            {
                return valid;
            }

            // Must come after CalculationBaseCurrency, because a missing invoice amount is derived
            // from the NTaxPrice that step wrote.
            valid = InvoiceMoneyCalc(bill, detail);

            if (!string.IsNullOrEmpty(valid))
            {
                return valid;
            }

            // Reaching here means every step passed and all calculated fields of the row have been
            // written.
            return string.Empty;
        }



        /// <summary>
        /// 计算单据明细行处理
        /// </summary>
        /// <typeparam name="U"></typeparam>
        /// <param name="detail"></param>
        /// <returns></returns>
        public string CalculaDetailProcess<U>(U detail)where U:GridRowDataEntity
        {
            string valid = string.Empty;

            // Validation runs first because it writes Tax and Discount to the row, with grid-type
            // defaults, before the price column is handed to a calculator manager.
            valid = NumericalDetailProcess(detail);

            if (!string.IsNullOrEmpty(valid))
            {
                return valid;
            }

            // CalculationDetailCurrency always returns an empty string, so every error this method
            // can return comes from the validation above.
            valid = CalculationDetailCurrency(detail);

            if (!string.IsNullOrEmpty(valid))
            {
                return valid;
            }

            return string.Empty;
        }





        /// <summary>
        /// 数字明细处理
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="detail"></param>
        public string NumericalDetailProcess<T>(T detail)
        {
            // Validates an edited grid row and fills in tax and discount defaults, returning the
            // first error message. Every optional column that is absent reads as
            // DefaultNumberValue.PI, and each check below first compares against that marker, so
            // an empty cell is skipped rather than checked as zero.
            var tax = detail.GetDecimalValue("Tax") ?? DefaultNumberValue.PI;
            var discount = detail.GetDecimalValue("Discount") ?? DefaultNumberValue.PI;
            var price = detail.GetDecimalValue("PriceInfo") ?? DefaultNumberValue.PI;
            // For invoice bills the price comes from the Price column; every other bill type
            // validates PriceInfo.
            if(this._configInfo.billtype == ExcelType.InvoiceBill)
            {
                price = detail.GetDecimalValue("Price") ?? DefaultNumberValue.PI;
            }
            var qty = detail.GetDecimalValue("MQty") ?? DefaultNumberValue.PI;
            var maxqty = detail.GetDecimalValue("MaxMQty") ?? DefaultNumberValue.PI;
            var minqty = detail.GetDecimalValue("MinMQty") ?? DefaultNumberValue.PI;//数量使用区间
            // GetIntValue yields a nullable int, so a row without PID throws
            // InvalidOperationException here before any check runs.
            var pid = detail.GetIntValue("PID").Value;
            var builder = new StringBuilder();

            // The description of the configured PriceSelect value names the price column in the
            // messages below.
            var priceName = EnumDescriptionAttribute.GetFieldText(_configInfo.PriceSelect);

            // A negative price is rejected on every bill type except SaleBusDeficitBill; an empty
            // price passes this check.
            if (!price.Equals(DefaultNumberValue.PI) && price < decimal.Zero && this._configInfo.billtype != ExcelType.SaleBusDeficitBill)
            {
                return $"{priceName}必须大于等于零！";
            }

            // These two bill types carry a quantity range from MinMQty to MaxMQty instead of a
            // single MQty, so only the range bounds are checked and MQty is not required.
            if (this._configInfo.billtype == ExcelType.PQC_TrialQARequestBill || this._configInfo.billtype == ExcelType.SA_PriceAgreementBill)
            {
                // The lower bound is required unless ImportType is "单一"; the upper bound is always
                // optional.
                if (minqty.Equals(DefaultNumberValue.PI) && this._configInfo.ImportType != "单一")
                {
                    return $"{_configInfo.munitname}数量下限, 未填写！";
                }

                if (!maxqty.Equals(DefaultNumberValue.PI))
                {
                    if (!CheckNumberLength(maxqty, NumberType.Qty))
                    {
                        return $"{_configInfo.munitname}数量上限, 小数位数不能大于{GetDigitByType(NumberType.Qty)}位！";
                    }

                    if (!CheckNumberSize(maxqty, NumberType.Qty))
                    {
                        return $"{_configInfo.munitname}数量上限, 不能大于{MaxValuePriceQty}";  
                    }
                }

                if (!minqty.Equals(DefaultNumberValue.PI))
                {
                    if (!CheckNumberLength(minqty, NumberType.Qty))
                    {
                        return $"{_configInfo.munitname}数量下限, 小数位数不能大于{GetDigitByType(NumberType.Qty)}位！";
                    }

                    if (!CheckNumberSize(minqty, NumberType.Qty))
                    {
                        return $"{_configInfo.munitname}数量下限, 不能大于{MaxValuePriceQty}";
                    }
                }
            }
            else
            {
                // All other bill types need MQty. It must be positive, except on CheckBackBill,
                // where zero or negative quantities pass this check.
                if (qty.Equals(DefaultNumberValue.PI))
                {
                    return builder.AppendFormat("{0}数量, 未填写！", _configInfo.munitname).ToString();
                }

                if (qty <= decimal.Zero && this._configInfo.billtype != ExcelType.CheckBackBill)
                {
                    return builder.AppendFormat("{0}数量, 必须大于零！", _configInfo.munitname).ToString();
                }

                if (!qty.Equals(DefaultNumberValue.PI))
                {
                    if (!CheckNumberLength(qty, NumberType.Qty))
                    {
                        return builder.AppendFormat("{0}数量, 小数位数不能大于{1}位！", _configInfo.munitname, GetDigitByType(NumberType.Qty)).ToString();
                    }

                    if (!CheckNumberSize(qty, NumberType.Qty))
                    {
                        return builder.AppendFormat("{0}数量, 不能大于{1}", _configInfo.munitname ,MaxValuePriceQty).ToString();
                    }
                }
            }

            if (!price.Equals(DefaultNumberValue.PI))
            {
                if (!CheckNumberLength(price, NumberType.Price))
                {
                    return $"{priceName}, 小数位数不能大于{GetDigitByType(NumberType.Price)}位！";
                }

                if (!CheckNumberSize(price, NumberType.Price))
                {
                    return $"{priceName}, 不能大于{MaxValuePriceQty}！";
                }
            }

            // Discount and tax are not validated on QC_InspectionBill, but they still go through
            // the grid-type defaults below.
            if (!discount.Equals(DefaultNumberValue.PI) && this._configInfo.billtype != ExcelType.QC_InspectionBill)
            {
                if (!CheckNumberLength(discount, NumberType.DiscountRate))
                {
                    return $"支持的扣率小数位数不能大于{GetDigitByType(NumberType.DiscountRate)}位！";
                }

                if (!CheckNumberSize(discount, NumberType.DiscountRate) || discount < decimal.Zero)
                {
                    return "支持的扣率范围是大于等于0";
                }
            }

            if (!tax.Equals(DefaultNumberValue.PI) && this._configInfo.billtype != ExcelType.QC_InspectionBill)
            {
                if (!CheckNumberLength(tax, NumberType.Tax))
                {
                    return $"支持的税率小数位数不能大于{GetDigitByType(NumberType.Tax)}位！";
                }

                if (!CheckNumberSize(tax, NumberType.Tax) || tax < decimal.Zero)
                {
                    return $"支持的税率范围是大于等于0小于{MaxValueTax}";
                }
            }


            // The grid type decides which of tax and discount apply. Normal (3) forces discount 1
            // and tax 0. Discount (2) keeps an entered discount or takes the configured one, with
            // tax 0. Tax (1) keeps an entered tax or looks up the product's, with discount 1.
            // Total (4) fills both. For any other grid type both values are written back as read.
            switch (UserConfigSetting.Gridtype)
            {
                case 3://Normal
                    discount = decimal.One;
                    tax = default(decimal);
                    break;
                case 2://Discount
                    discount = !discount.Equals(DefaultNumberValue.PI) ? discount : GetDiscount();
                    tax = default(decimal);
                    break;
                case 1://Tax
                    tax = !tax.Equals(DefaultNumberValue.PI) ? tax : GetTax(pid);
                    discount = decimal.One;
                    break;
                case 4://Total
                    tax = !tax.Equals(DefaultNumberValue.PI) ? tax : GetTax(pid);
                    discount = !discount.Equals(DefaultNumberValue.PI) ? discount : GetDiscount(); ;
                    break;
            }
            // Unlike NumericalProcess, this writes no TaxFloat; Tax stays a percentage.
            detail.SetPropertyValue("Tax", tax);
            detail.SetPropertyValue("Discount", discount);
            // On PIBill, SIBill and PQC_TrialQARequestBill an entered fee total is checked only
            // for its decimal places; it is neither bounded nor written back.
            if(this._configInfo.billtype == ExcelType.PIBill || this._configInfo.billtype == ExcelType.SIBill || this._configInfo.billtype == ExcelType.PQC_TrialQARequestBill)
            {
                var NFeeTotal = detail.GetDecimalValue("NFeeTotal");
                if (NFeeTotal != null)
                {
                    NFeeTotal= detail.GetDecimalValue("NFeeTotal");
                    var NFeeTotal2 = NFeeTotal ?? DefaultNumberValue.PI;
                    if (!CheckNumberLength(NFeeTotal2, NumberType.Total))

                    {
                        return $"费用金额小数位数不能大于{GetDigitByType(NumberType.Total)}位！";

                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取单品税率
        /// </summary>
        /// <param name="PID"></param>
        /// <returns></returns>
        public decimal GetTax(int PID)
        {
            // Starts from the configured tax rate. When DealBid is positive, the product's BuyTax
            // and SaleTax are read and the column named by TaxName, lowercased, is used. Only a
            // positive value replaces the default, so a product stored with zero tax still gets
            // the configured rate.
            var taxrate = _configInfo.Tax;
            if (_configInfo.DealBid > 0)
            {
                var sp = new SqlDbParameters();

                sp.Add("@PID", PID);

                // Both tax columns are fetched in one query; TaxName picks one of them by key
                // after lowercasing, so it has to name one of the two selected columns.
                var tax = _dbContext.SelectFirstRow("SELECT BuyTax,SaleTax FROM dbo.Bas_PType WHERE PID = @PID", sp).GetValue<decimal>(_configInfo.TaxName.ToLower());

                if (tax > decimal.Zero)
                {
                    taxrate = tax;
                }
            }

            return taxrate;
        }
        /// <summary>
        /// 获取单品扣率
        /// </summary>
        /// <returns></returns>
        public decimal GetDiscount()
        {
            // Every row gets the same configured discount; nothing here depends on the product.
            return _configInfo.Discount;
        }
        /// <summary>
        /// 数字处理
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="detail"></param>
        public string NumericalProcess<T>(T detail)
        {
            // Validates a fully imported row and sets its tax and discount for the grid type,
            // writing Tax, TaxFloat and Discount. Unlike NumericalDetailProcess, both unit price
            // (NMPrice) and quantity are required, and the quantity must be positive. A tax or
            // discount entered in a grid type that does not use it is an error rather than being
            // ignored.
            var tax = detail.GetDecimalValue("Tax") ?? DefaultNumberValue.PI;
            var discount = detail.GetDecimalValue("Discount") ?? DefaultNumberValue.PI;
            var price = detail.GetDecimalValue("NMPrice") ?? DefaultNumberValue.PI;
            var qty = detail.GetDecimalValue("MQty") ?? DefaultNumberValue.PI;
            // TaxFloat is the tax percentage as a fraction, so 13 becomes 0.13. It is computed
            // before validation, and the Normal and Discount branches reset it to zero.
            var taxFloat = tax / 100;
            var builder = new StringBuilder();

            if (price.Equals(DefaultNumberValue.PI))
            {
                return builder.AppendFormat("{0}单价, 未填写！", _configInfo.munitname).ToString();
            }

            // Only when the billtype field equals 17 may the price be negative.
            if (price < decimal.Zero && this.billtype != 17)
            {
                return builder.AppendFormat("{0}单价, 必须大于等于零！", _configInfo.munitname).ToString();
            }

            if (qty.Equals(DefaultNumberValue.PI))
            {
                return builder.AppendFormat("{0}数量, 未填写！", _configInfo.munitname).ToString();
            }

            // A positive quantity here is what keeps the divisions by MQty in the later
            // calculation steps from failing.
            if (qty <= decimal.Zero)
            {
                return builder.AppendFormat("{0}数量, 必须大于零！", _configInfo.munitname).ToString();
            }

            if (!price.Equals(DefaultNumberValue.PI))
            {
                if (!CheckNumberLength(price, NumberType.Price))
                {
                    return builder.AppendFormat("{0}单价, 小数位数不能大于{1}位！", _configInfo.munitname, GetDigitByType(NumberType.Price)).ToString();
                }

                if (!CheckNumberSize(price, NumberType.Price))
                {
                    return builder.AppendFormat("{0}单价, 不能大于{1}！", _configInfo.munitname, this.MaxValuePriceQty).ToString();
                }
            }

            if (!qty.Equals(DefaultNumberValue.PI))
            {
                if (!CheckNumberLength(qty, NumberType.Qty))
                {
                    return builder.AppendFormat("{0}数量, 小数位数不能大于{1}位！", _configInfo.munitname, GetDigitByType(NumberType.Qty)).ToString();
                }

                if (!CheckNumberSize(qty, NumberType.Qty))
                {
                    return builder.AppendFormat("{0}数量, 不能大于{1}", _configInfo.munitname,MaxValuePriceQty).ToString();
                }
            }

            switch (UserConfigSetting.Gridtype)
            {
                // Normal: neither column may be filled, and the row is then priced with discount 1
                // and no tax.
                case 3://Normal
                    if (!discount.Equals(DefaultNumberValue.PI))
                    {
                        return "普通格式下不能填写扣率!";
                    }

                    if (!tax.Equals(DefaultNumberValue.PI))
                    {
                        return "普通格式下不能填写税率!";
                    }

                    discount = decimal.One;
                    tax = default(decimal);
                    taxFloat = default(decimal);
                    break;
                // Discount: a discount is required and tax is forbidden. The range test runs
                // before the decimal-place test, so an out-of-range value with too many decimals
                // reports the range error.
                case 2://Discount

                    if(!tax.Equals(DefaultNumberValue.PI))
                    {
                        return "折扣格式下不能填写税率!";
                    }

                    if (discount.Equals(DefaultNumberValue.PI))
                    {
                        return "未填写扣率!";
                    }

                    if (discount < decimal.Zero || !CheckNumberSize(discount, NumberType.DiscountRate))
                    {
                        return $"扣率必须大于等于0小于等于{MaxValueDiscount}！";
                    }

                    if (!CheckNumberLength(discount, NumberType.DiscountRate))
                    {
                        return $"扣率小数不能大于{GetDigitByType(NumberType.DiscountRate)}位";
                    }


                    tax = default(decimal);
                    taxFloat = default(decimal);
                    break;
                // Tax: the rate is required and must be at least 0 and below MaxValueTax. The
                // discount is forced to 1, while TaxFloat keeps tax / 100.
                case 1://Tax
                    if (!discount.Equals(DefaultNumberValue.PI))
                    {
                        return "税率格式下不能填写扣率!";
                    }

                    if (tax.Equals(DefaultNumberValue.PI))
                    {
                        return "未填写税率!";
                    }

                    if (tax < decimal.Zero || !CheckNumberSize(tax, NumberType.Tax))
                    {
                        return $"税率必须为大于等于0, 小于等于{MaxValueTax}的数字！";
                    }

                    if (!CheckNumberLength(tax, NumberType.Tax))
                    {
                        return $"税率小数位数不能大于{GetDigitByType(NumberType.Tax)}位";
                    }

                    discount = decimal.One;
                    break;
                // Total: both rates are required and validated, and all three values keep what was
                // entered. A grid type outside 1 to 4 skips these checks and writes back whatever
                // was read, including the marker for an empty cell.
                case 4://Total
                    if (discount.Equals(DefaultNumberValue.PI))
                    {
                        return $"未填写扣率!";
                    }

                    if (tax.Equals(DefaultNumberValue.PI))
                    {
                        return $"未填写税率!";
                    }

                    if (tax < decimal.Zero || !CheckNumberSize(tax, NumberType.Tax))
                    {
                        return $"税率必须为大于等于0, 小于等于{MaxValueTax}的数字！";
                    }

                    if (!CheckNumberLength(tax, NumberType.Tax))
                    {
                        return $"税率小数位数不能大于{GetDigitByType(NumberType.Tax)}位";
                    }

                    if (discount < decimal.Zero || !CheckNumberSize(discount, NumberType.DiscountRate))
                    {
                        return $"扣率必须大于等于0小于等于{MaxValueDiscount}！";
                    }

                    if (!CheckNumberLength(discount, NumberType.DiscountRate))
                    {
                        return $"扣率小数位数不能大于{GetDigitByType(NumberType.DiscountRate)}位";
                    }

                    break;
            }
            // Tax stays a percentage and TaxFloat is the fraction. CalculationBaseCurrency divides
            // Tax by 100 itself, while CalculationCurrentCurrency uses TaxFloat directly.
            detail.SetPropertyValue("Tax", tax);
            detail.SetPropertyValue("TaxFloat", taxFloat);
            detail.SetPropertyValue("Discount", discount);

            return string.Empty;
        }

        public IBillCalculatorConfig getCalcuatorConfig(int cid)
        {
            CurrencyBaseInfoEntity currency = new CurrencyBaseInfoEntity();


            // Loads at most one currency row for the given CID, with the rate the calculator
            // config starts from.
            currency = _dbContext.QueryFirstOrDefault<CurrencyBaseInfoEntity>("SELECT TOP 1 CID,UserCode,FullName,Rate,BasisType,PyCode,Deleted,Sysrow FROM Ac_Currency where CID=@cid",
                new SqlDbParameters
                {
                    {"@cid",cid }
                });
            // The calculator config is resolved with an anonymous object. Its properties carry the
            // currency, the default tax rate, the discount value, the rounding and the sale and
            // purchase calculation rules from UserConfigSetting, plus the CID.
            return IocManager.Resolve<IBillCalculatorConfig>(
                new
                {
                    Currency = currency,
                    DefaultTaxRate = UserConfigSetting.DefaultTaxRate,
                    DiscountValue = UserConfigSetting.ZekouValue,
                    Rounding = UserConfigSetting.Rounding,
                    saleBaseCalcuRule = UserConfigSetting.SaleBaseCalcuRule,
                    buyBaseCalcuRule = UserConfigSetting.BuyBaseCalcuRule,
                    defaultCID = cid
                });
        }

        public void Gift_CalculationDetailCurrency<T>(T detail) where T : GridRowDataEntity
        {
            // Turns the row into a zero-priced item before handing it to the calculator's
            // PriceChange. Discount is set to 1, price, tax and discounted price to 0, and the
            // unit rate to 1. No error message is returned.
            detail.Discount = 1M;
            detail.Price = 0M;
            detail.Tax = 0M;
            detail.NDiscountPrice = 0M;
            detail.MUnitRate = 1M;
            int cidInfo = this._configInfo.CID;
            var calcConfig = this.getCalcuatorConfig(cidInfo);
            // The configured exchange rate of the import replaces the rate loaded from the
            // currency table and falls back to 1 when none is set.
            calcConfig.Currency.Rate = _configInfo.Rate ?? 1;

            var calc = IocManager.Resolve<IBillCalculatorManager>(new
            {
                Entity = calcConfig


            });
            calc.PriceChange(detail);
        }
        /// <summary>
        /// 单位换算率明细处理
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="detail"></param>
        public string CalculationDetailCurrency<T>(T detail) where T : GridRowDataEntity
        {
            // Does nothing unless PriceInfo is filled. The entered price is written to the field
            // that matches PriceSelect, and the matching calculator method is called; a
            // PriceSelect outside the three cases leaves the row unchanged. Always returns an
            // empty string.
            if (detail.GetDecimalValue("PriceInfo") != null)
            {
                var price = detail.GetDecimalValue("PriceInfo") ?? decimal.Zero;
                int cidInfo = this._configInfo.CID;
                var calcConfig = this.getCalcuatorConfig(cidInfo);

                // Same rate override as in Gift_CalculationDetailCurrency.
                calcConfig.Currency.Rate = _configInfo.Rate ?? 1;

                // Trial QA requests and price agreements use the ask/response calculator manager;
                // all other bills use IBillCalculatorManager.
                if (_configInfo.billtype == ExcelType.PQC_TrialQARequestBill || this._configInfo.billtype == ExcelType.SA_PriceAgreementBill)
                {
                    var calc = IocManager.Resolve<IAskResponseBillCalculatorManager>(new
                    {
                        Entity = calcConfig
                    });

                    switch (_configInfo.PriceSelect)
                    {
                        case PriceSelect.Price:
                            detail.NMPrice = price;
                            calc.AllNMPriceChange(detail);
                            break;
                        case PriceSelect.DiscountPrice:
                            detail.NMDiscountPrice = price;
                            calc.AllNMDiscontPriceChange(detail);
                            break;
                        case PriceSelect.TaxPrice:
                            detail.NMTaxPrice = price;
                            calc.AllNMTaxPriceChange(detail);
                            break;
                    }
                }
                else if (_configInfo.billtype == ExcelType.ESD)
                {
                    // ESD differs from the default branch only for PriceSelect.Price, where it
                    // sets NPrice and calls AllNPriceChange instead of NMPrice and
                    // AllNMPriceChange.
                    var calc = IocManager.Resolve<IBillCalculatorManager>(new
                    {
                        Entity = calcConfig
                    });
                    switch (_configInfo.PriceSelect)
                    {
                        case PriceSelect.Price:
                            detail.NPrice = price;
                            calc.AllNPriceChange(detail);
                            break;
                        case PriceSelect.DiscountPrice:
                            detail.NMDiscountPrice = price;
                            calc.AllNMDiscontPriceChange(detail); 
                            break;
                        case PriceSelect.TaxPrice:
                            detail.NMTaxPrice = price;
                            calc.AllNMTaxPriceChange(detail);
                            break;
                    }
                }
                else
                {
                    var calc = IocManager.Resolve<IBillCalculatorManager>(new
                    {
                        Entity = calcConfig
                    });

                    switch (_configInfo.PriceSelect)
                    {
                        case PriceSelect.Price:
                            detail.NMPrice = price;
                            calc.AllNMPriceChange(detail);
                            break;
                        case PriceSelect.DiscountPrice:
                            detail.NMDiscountPrice = price;
                            calc.AllNMDiscontPriceChange(detail);
                            break;
                        case PriceSelect.TaxPrice:
                            detail.NMTaxPrice = price;
                            calc.AllNMTaxPriceChange(detail);
                            break;
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// 处理本位币金额等价处理
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="detail"></param>
        public string CalculationBaseCurrency<T>(T detail)
        {
            var p = default(decimal);
            var q = default(decimal);
            var r = default(decimal);
            var s = default(decimal);
            var t = default(decimal);
            var v = default(decimal);
            var w = default(decimal);
            var x = default(decimal);
            var y = default(decimal);
            var z = default(decimal);

            // Computes original-currency amounts from NMPrice, MQty, Discount and Tax, rounding
            // each step with the configured digits, and writes ten fields. Missing inputs read as
            // zero here, except MUnitRate, which reads as 1. MQty must be non-zero, since the
            // per-unit prices divide by it; in CalculaProcess, NumericalProcess has already made
            // sure it is positive.
            var nmprice = detail.GetDecimalValue("NMPrice") ?? decimal.Zero;
            var qty = detail.GetDecimalValue("MQty") ?? decimal.Zero;
            var discount = detail.GetDecimalValue("Discount") ?? decimal.Zero;
            // Tax is stored as a percentage and becomes a fraction here, so 20 turns into 0.2.
            var tax = (detail.GetDecimalValue("Tax") ?? decimal.Zero) / 100;
            var rate = detail.GetDecimalValue("MUnitRate") ?? decimal.One;
            //金额
          
            w = this.totalRound(nmprice *qty); //金额=原币单价*数量
            x = this.totalRound(w * discount); //折后金额=金额*扣率
            y = this.totalRound(x * tax); //税额=折后金额*税率
            z = this.totalRound(x + y);//价税合计=折后金额+税额
            v = this.priceRound(x /qty); //折后单价=折后金额/数量
            r = this.priceRound(z / qty); //含税单价=价税合计/数量
            // 金额校验
            if (w > MaxValueTotal)
                return $"金额{ ((decimal)w).ToTotalDiaplay()}过大, 请修改'单价'或'数量'后重试!";
            // 折后单价校验
            if (v > MaxValuePriceQty)
                return $"折后单价{((decimal)v).ToPriceDisplay()}过大, 请修改'单价'或'扣率'后重试!";
            // 税额校验
            if (y > MaxValueTotal)
                return $"税额过大{((decimal)y).ToTotalDiaplay()}过大, 请修改'单价'或'数量'后重试!";
            // 价税合计校验
            if (z > MaxValueTotal)
                return $"价税合计过大{((decimal)z).ToTotalDiaplay()}过大, 请修改'单价'或'数量'后重试!";
            // 含税单价校验
            if (r > MaxValuePriceQty)
                return $"含税单价{((decimal)r).ToPriceDisplay()}过大, 请修改'单价'后重试!";

            // With a unit rate of exactly 1 the entered unit is the base unit, so the base
            // quantity and base prices are the entered ones and no further rounding is done.
            if(decimal.Equals(rate,1))
            {
                p = qty;
                q = nmprice;
                s = v;
                t = r;
                detail.SetPropertyValue("NMDiscountPrice", v);
                detail.SetPropertyValue("NMTaxPrice", r);

                detail.SetPropertyValue("Qty", p);
                detail.SetPropertyValue("NPrice", q);

                detail.SetPropertyValue("NDiscountPrice", s);
                detail.SetPropertyValue("NTaxPrice", t);
                

                detail.SetPropertyValue("NTotal", w);
                detail.SetPropertyValue("NDiscountTotal", x);
                detail.SetPropertyValue("NTaxMoney", y);
                detail.SetPropertyValue("NTaxTotal", z);

                return string.Empty;
            }
           
                // The base quantity is the entered quantity times the unit rate. Example: 3 × 12 =
                // 36, so the base price is 30 / 36 = 0.8333…, rounded by ToPrice. A missing
                // MUnitRate reads as 1 and takes the branch above.
                p = qty*rate;
                p = ((decimal)p).ToQty();
                if(p > MaxValuePriceQty)
                    return $"基本单位数量{((decimal)z).ToTotalDiaplay()}过大, 请修改'数量'或'单位换算率'后重试!";
            //原币基本单位单价=本币金额/基本数量
          
            q = w / p;
            // The base price is recomputed from the rounded amount rather than from NMPrice.
            // Continuing the example with MUnitRate 2: Qty is 10 and NPrice is 100 / 10 = 10.
            q = ((decimal)q).ToPrice();
        
            // The base discounted and tax-inclusive prices come from the rounded base price, not
            // from the discounted amount or the total, so multiplying them back by Qty can differ
            // slightly from NDiscountTotal and NTaxTotal.
            s = q * discount;
            s = ((decimal)s).ToPrice();
            if (p > MaxValuePriceQty)
                return $"基本单位折后单价{((decimal)z).ToTotalDiaplay()}过大, 请修改'单价'或'单位换算率'或'扣率'后重试!";
            
            // In the example, NDiscountPrice is 10 × 0.5 = 5 and NTaxPrice is 5 × 1.2 = 6.
            t = s * (1 + tax);
            t = ((decimal)t).ToPrice();

            // The per-entered-unit prices v and r and all four amounts are written the same in
            // both branches; only Qty and the N-prefixed base prices depend on the unit rate.
            detail.SetPropertyValue("NMDiscountPrice", v);
            detail.SetPropertyValue("NMTaxPrice", r);

            detail.SetPropertyValue("Qty", p);
            detail.SetPropertyValue("NPrice", q);

            detail.SetPropertyValue("NDiscountPrice", s);
            detail.SetPropertyValue("NTaxPrice", t);

            detail.SetPropertyValue("NTotal", w);
            detail.SetPropertyValue("NDiscountTotal", x);
            detail.SetPropertyValue("NTaxMoney", y);
            detail.SetPropertyValue("NTaxTotal", z);

            return string.Empty;
        }

        /// <summary>
        /// 计算当前币种明细格式化
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="detail"></param>
        /// <param name="calcType">0=/, 1=*</param>
        /// <returns></returns>
        public string CalculationCurrentCurrency<T, U>(T bill, U detail, CalcType calcType)
        {
            // Converts the row into the local currency and writes the local price and amount
            // fields. Amounts are first built in the original currency from NMPrice, then each one
            // is converted with the bill's rate, and unit prices are derived from the converted
            // amounts rather than converted themselves.
            var p = default(decimal);
            var q = default(decimal);
            var r = default(decimal);
            var s = default(decimal);
            var t = default(decimal);
            var k = default(decimal);
            var u = default(decimal);
            var v = default(decimal);
            var w = default(decimal);
            var x = default(decimal);
            // Inputs for the amounts come from the detail, except the currency rate, which comes
            // from the bill. Each missing value counts as 1.
            var nmPrice = detail.GetDecimalValue("NMPrice") ?? decimal.One;
            var currencyRate = bill.GetDecimalValue("Rate") ?? decimal.One;
            var price = detail.GetDecimalValue("MPrice") ?? decimal.One;
            var qty = detail.GetDecimalValue("MQty") ?? decimal.One;
            var discount = detail.GetDecimalValue("Discount") ?? decimal.One;
            var taxFloat = detail.GetDecimalValue("TaxFloat") ?? decimal.One;
            var rate = detail.GetDecimalValue("MUnitRate") ?? decimal.One;

            // OC_Multiplication multiplies by the bill rate and any other calcType divides, so a
            // zero rate in the dividing case throws DivideByZeroException.
            Func<decimal, decimal> calcHandler = (origin) =>
            {
                return calcType == CalcType.OC_Multiplication ? origin * (decimal)currencyRate : origin / (decimal)currencyRate;
            };
            // These are the original-currency amount, discounted amount, tax and total with tax.
            // The total x is the sum of two rounded values and is not rounded again until it is
            // converted.
            t = this.totalRound(nmPrice * qty);
            u = this.totalRound(t * discount);
            v = this.totalRound(u * taxFloat);
            x = u + v;

            // Order matters: w takes the converted discounted amount from u before u is
            // overwritten with the converted plain amount, and v and x are replaced by their
            // converted values. Example: NMPrice 10, MQty 2, Discount 0.5, TaxFloat 0.1 and a
            // multiplying rate of 2 give 20, 10, 1 and 11 in the original currency, then Total 40,
            // DiscountTotal 20, TaxMoney 2 and TaxTotal 22.
            w = this.totalRound(calcHandler(u));
            u = this.totalRound(calcHandler(t));
            v = this.totalRound(calcHandler(v));
            x = this.totalRound(calcHandler(x));
            // A zero quantity would throw DivideByZeroException in these three
            // divisions.
            price = priceRound(u/qty);
            // These are the local unit price, discounted price and tax-inclusive price per entered
            // unit; in the example they are 40 / 2 = 20, 20 / 2 = 10 and 22 / 2 = 11. The MPrice
            // read above is replaced by the first of them before it is used.
            p = priceRound(w / qty);
            r = priceRound(x / qty);

            if (p > MaxValuePriceQty)
                return $"折后单价{((decimal)p).ToPriceDisplay()}过大, 请修改'单价'或'扣率'后重试!";
            if (r > MaxValuePriceQty)
                return $"含税单价{((decimal)r).ToPriceDisplay()}过大, 请修改'单价'后重试!";
            // 金额校验
            if (u > MaxValueTotal)
                return $"金额{((decimal)u).ToTotalDiaplay()}过大, 请修改'单价'或'数量'后重试!";
            if (v > MaxValueTotal)
                return $"税额过大{((decimal)v).ToTotalDiaplay()}过大, 请修改'单价'或'数量'后重试!";
            if (x > MaxValueTotal)
                return $"价税合计过大{((decimal)x).ToTotalDiaplay()}过大, 请修改'单价'或'数量'后重试!";



            // A unit rate of exactly 1 makes the entered unit the base unit, so Qty, Price,
            // DiscountPrice and TaxPrice equal MQty and the per-unit prices.
            if (decimal.Equals(rate, 1))
            {
                q = qty;
                s = p;
                k = r;
                detail.SetPropertyValue("MDiscountPrice", p);
                detail.SetPropertyValue("MTaxPrice", r);

                detail.SetPropertyValue("Qty", q);
                detail.SetPropertyValue("Price", price);
                detail.SetPropertyValue("DiscountPrice", s);
                detail.SetPropertyValue("TaxPrice", k);


                detail.SetPropertyValue("Total", u);
                detail.SetPropertyValue("DiscountTotal", w);
                detail.SetPropertyValue("TaxMoney", v);
                detail.SetPropertyValue("TaxTotal", x);
                return string.Empty;
            }

            // The base quantity is rebuilt as MQty × MUnitRate. Because MQty was itself recomputed
            // from the Qty of CalculationBaseCurrency, the Qty written here can differ from that
            // value by rounding.
            q= qty* rate;
            q=((decimal)q).ToQty();
            if (q > MaxValuePriceQty)
                return $"基本单位数量{((decimal)x).ToTotalDiaplay()}过大, 请修改'数量'或'单位换算率'后重试!";
            // The local base price is the converted amount divided by the base quantity, and the
            // discounted and tax-inclusive base prices are built from it, as in
            // CalculationBaseCurrency. Example: Total 40 with MQty 2 and MUnitRate 4 gives Qty 8
            // and Price 5.
            price = u/ q;
            price=((decimal)price).ToPrice();
            s = price * discount;
            s=((decimal)s).ToPrice();
            if (q > MaxValuePriceQty)
                return $"基本单位折后单价{((decimal)x).ToTotalDiaplay()}过大, 请修改'单价'或'单位换算率'或'扣率'后重试!";
           
               
            // TaxFloat is already a fraction: continuing the example, Price 5 with Discount 0.5
            // gives 2.5, and TaxFloat 0.1 turns that into 2.75 before rounding.
            k = s * (1 + taxFloat);
            k=((decimal)k).ToPrice();

            detail.SetPropertyValue("MDiscountPrice", p);
            detail.SetPropertyValue("MTaxPrice", r);

            detail.SetPropertyValue("Qty", q);
            detail.SetPropertyValue("Price", price);
            detail.SetPropertyValue("DiscountPrice", s);
            detail.SetPropertyValue("TaxPrice", k);

            detail.SetPropertyValue("Total", u);
            detail.SetPropertyValue("DiscountTotal", w);
            detail.SetPropertyValue("TaxMoney", v);
            detail.SetPropertyValue("TaxTotal", x);
            return string.Empty;
        }

        public decimal ComputeTotal(CalcType calcType, decimal price, decimal qty, decimal rate)
        {
            // Returns price × qty converted by the rate and rounded as a total. OC_Division
            // divides by the rate, OC_Multiplication multiplies, and any other calcType yields 0.
            // Example: price 5, qty 4 and rate 2 give 10 when dividing and 40 when multiplying.
            decimal total = default;
            switch (calcType)
            {
                case CalcType.OC_Division:
                    total = ((decimal)(price * qty / rate)).ToTotal();
                    break;
                case CalcType.OC_Multiplication:
                    total = ((decimal)(price * qty * rate)).ToTotal();
                    break;
                default:
                    break;
            }
            return total;
        }

        /// <summary>
        /// 浮动单位处理
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="detail"></param>
        public string FloatUnitProcess<T>(T detail)
        {
            // Keeps FloatQty and FloatUnitRate consistent with the base quantity Qty, which
            // CalculaProcess has just written, by deriving whichever of the two is missing from
            // the other. A FloatUID of 0 means the product has no float unit, and an entered
            // FloatQty is then an error.
            var floatuid = detail.GetIntValue("FloatUID") ?? 0;
            var qty = detail.GetDecimalValue("Qty") ?? decimal.Zero;
            var floatqty = detail.GetDecimalValue("FloatQty") ?? DefaultNumberValue.PI;
            var floatunitrate = detail.GetDecimalValue("FloatUnitRate") ?? decimal.Zero;

            if (floatuid == 0 && !floatqty.Equals(DefaultNumberValue.PI))
            {
                return "商品没有浮动单位, 不能填写浮动单位数量!";
            }

            if (floatqty.Equals(DefaultNumberValue.PI))
            {
                // When no float quantity is entered it becomes Qty / FloatUnitRate, or 0 when
                // there is no rate. Example: Qty 36 with FloatUnitRate 12 gives FloatQty 3.
                floatqty = floatunitrate.Equals(decimal.Zero) ? decimal.Zero : (qty / floatunitrate);
                floatqty = ((decimal)floatqty).ToQty();
            }
            else
            {
                if (floatqty < decimal.Zero)
                {
                    return "浮动单位数量必须大于等于零!";
                }

                // An entered zero clears the float rate. A positive quantity sets the rate to Qty
                // / FloatQty, rounded as an exchange rate, so Qty 36 with FloatQty 4 gives
                // FloatUnitRate 9.
                if (floatqty.Equals(decimal.Zero))
                {
                    floatunitrate = default(decimal);
                }
                else
                {
                    if (!CheckNumberLength(floatqty, NumberType.Qty))
                    {
                        return $"浮动单位数量小数位数不能大于{GetDigitByType(NumberType.Qty)}位";
                    }

                    if (!CheckNumberSize(floatqty, NumberType.Qty))
                    {
                        return "浮动单位数量过大, 请确认后重试!";
                    }

                    floatunitrate = ((decimal)(qty / floatqty)).ToExchangeRate();
                }
            }



            // Checked again after the branches so that a derived quantity, such as a large Qty
            // over a small rate, must also stay below the limit.
            if (!CheckNumberSize(floatqty, NumberType.Qty))
            {
                return "浮动单位数量计算值过大, 请调整数量和浮动换算率后重试!";
            }


            detail.SetPropertyValue("FloatQty", floatqty);
            detail.SetPropertyValue("FloatUnitRate", floatunitrate);

            return default;
        }




        /// <summary>
        /// 无换算率商品辅助数量
        /// </summary>
        /// <param name="rate"></param>
        /// <param name="qty"></param>
        public decimal AssistantUnit(decimal rate, decimal qty)
        {
            // Divides the quantity by the unit rate and rounds the result as a quantity, so Qty 36
            // with rate 12 gives 3. A zero rate throws DivideByZeroException.
            return ((decimal)(qty / rate)).ToQty();
        }

        /// <summary>
        /// 当前币种计算
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="U"></typeparam>
        /// <param name="bill"></param>
        /// <param name="detail"></param>
        /// <returns></returns>
        public string CalculationCurrentCurrency<T, U>(T bill, U detail)
        {
            // When the bill is in the standard currency, the local fields are copied from the
            // original-currency ones and nothing is converted.
            var isStandardMoney = bill.GetBoolValue("IsStandardMoney") ?? false;
            // A missing calcType reads as 0 and is cast to CalcType without a range check.
            var calcType = (int)(bill.GetIntValue("calcType") ?? 0);
            if (isStandardMoney)
            {
                ProcessWhenOriginalCurrencyIsStandardMoney(detail);
                return string.Empty;
            }

            var nmprice = detail.GetDecimalValue("NMPrice") ?? decimal.One;
            var rate = bill.GetDecimalValue("Rate") ?? decimal.One;

            // MPrice is set from NMPrice by dividing or multiplying by the bill rate; a calcType
            // that matches neither case leaves MPrice as it was. The overload called next also
            // reads calcType.
            switch (calcType)
            {
                case (int)CalcType.OC_Division:
                    detail.SetPropertyValue("MPrice", nmprice / rate);
                    break;
                case (int)CalcType.OC_Multiplication:
                    detail.SetPropertyValue("MPrice", nmprice * rate);
                    break;
            }

            return CalculationCurrentCurrency(bill, detail, (CalcType)calcType);
        }

        public void ProcessWhenOriginalCurrencyIsStandardMoney<U>(U detail)
        {
            // Copies ten values one to one from the original-currency fields to their local
            // counterparts; a missing source value is passed on as null.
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

        #region RA-4
        /// <summary>
        /// 已结算基本单位数量处理
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="detail"></param>
        public string CompleteQtyDetailProcess<T>(T detail)
        {
            // Validates the settled base quantity against the row's Qty. A missing value becomes 0
            // and is written back. A negative value, one larger than Qty, one with too many
            // decimals or one at or above the quantity limit is rejected.
            var completeQty = detail.GetDecimalValue("CompleteQty") ?? DefaultNumberValue.PI;
            var qty = detail.GetDecimalValue("Qty") ?? decimal.Zero;

            if (!completeQty.Equals(DefaultNumberValue.PI))
            {
                if (completeQty < decimal.Zero)
                {
                    return "已结算基本单位数量不能小于零";
                }
            }
            else
            {
                completeQty = default(decimal);
            }

            // The comparison is with the base quantity Qty, not the entered MQty; a missing Qty
            // reads as 0, so any positive settled quantity then fails.
            if (completeQty > qty)
            {
                return "已结算基本单位数量不能大于基本单位数量!";
            }

            if (!CheckNumberLength(completeQty, NumberType.Qty))
            {
                return $"已结算基本单位数量小数不能大于{GetDigitByType(NumberType.Qty)}位!";
            }

            if (!CheckNumberSize(completeQty, NumberType.Qty))
            {
                return "已结算基本单位数量过大, 请确认后重试!";
            }


            detail.SetPropertyValue("CompleteQty", completeQty);

            return default;
        }

        /// <summary>
        /// 已结算原币金额
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="bill"></param>
        /// <returns></returns>
        public string NCompleteTotalChecker<T>(T bill, bool allowNegative = false)
        {
            // Checks the bill's settled original-currency total and writes nothing back. An empty
            // value passes. Otherwise it must have no more decimals than the total setting and
            // stay below the limit, and it must not be negative unless allowNegative is true.
            var total = bill.GetDecimalValue("NCompleteTotal") ?? DefaultNumberValue.PI;

            if (!total.Equals(DefaultNumberValue.PI))
            {
                if ((!allowNegative) && total < decimal.Zero)
                {
                    return "已结算原币金额不能小于零!";
                }
            }

            if (!total.Equals(DefaultNumberValue.PI))
            {
                if (!CheckNumberLength(total, NumberType.Total))
                {
                    return $"已结算原币金额小数位数不能大于{GetDigitByType(NumberType.Total)}位!";
                }

                // Totals are held to the same limit as quantities and prices through
                // GetMaxValeByType.
                if (!CheckNumberSize(total, NumberType.Total))
                {
                    return "已结算原币金额过大!";
                }
            }

            return default;
        }
        #endregion

        public string ProductWithSerialNumberQtyCheck<T>(T detail)
        {
            var isSerial = detail.GetBoolValue("IfSerial") ?? false;
            var qty = detail.GetDecimalValue("MQty") ?? decimal.Zero;

            if (!isSerial)
            {
                return string.Empty;
            }

            // Convert.ToInt32 rounds to the nearest integer with ties to even, so 2.5 becomes 2,
            // differs from 2.5 and is rejected. A quantity outside the int range makes
            // Convert.ToInt32 throw OverflowException instead of returning a message.
            var intQty = (decimal)Convert.ToInt32(qty);

            if (!intQty.Equals(qty))
            {
                return "严密序列号商品基本单位数量必须为整数!";
            }

            return string.Empty;
        }

        public string InvoiceMoneyCalc<T, U>(T bill, U detail)
        {
            // Fills the invoiced quantity, the original-currency invoice amount and the
            // local-currency invoice amount of a row. When the amount is empty it is derived from
            // the quantity and NTaxPrice. When the amount is entered, a quantity must be entered
            // too, and the two must be both zero or both positive.
            var invoiceQty = detail.GetDecimalValue("InvoiceQty") ?? DefaultNumberValue.PI;
            var costprice = detail.GetDecimalValue("NTaxPrice") ?? decimal.Zero;
            var invoiceMoney = detail.GetDecimalValue("NInvoiceMoney") ?? DefaultNumberValue.PI;
            var calcMinusMoney = default(decimal);
            var isStandardMoney = bill.GetBoolValue("IsStandardMoney") ?? false;
            var currencyRate = bill.GetDecimalValue("Rate") ?? decimal.One;

            if (invoiceMoney.Equals(DefaultNumberValue.PI))
            {
                if (!invoiceQty.Equals(DefaultNumberValue.PI) && invoiceQty < decimal.Zero)
                {
                    return "已开票数量不能小于零!";
                }

                if (invoiceQty.Equals(DefaultNumberValue.PI))
                {
                    invoiceQty = default(decimal);
                }

                // Example: InvoiceQty 4 with NTaxPrice 12 gives NInvoiceMoney 48, and an empty
                // quantity gives 0.
                invoiceMoney = ((decimal)(invoiceQty * costprice)).ToTotal();
            }
            else
            {
                if (!(invoiceQty.Equals(DefaultNumberValue.PI)))
                {
                    if (invoiceMoney < decimal.Zero)
                    {
                        return "已开票原币金额不能小于零!";
                    }

                    if (invoiceQty < decimal.Zero)
                    {
                        return "已开票数量不能小于零!";
                    }

                    // Zero on one side with a positive value on the other is rejected, so 0 and 0
                    // pass while 50 with 0 does not.
                    if (invoiceMoney > 0 && invoiceQty == 0)
                    {
                        return "开票金额不为零时, 开票数量不能为零!";
                    }

                    if (invoiceQty > 0 && invoiceMoney == 0)
                    {
                        return "开票数量不为零时, 开票金额不能为零!";
                    }
                }
                else
                {
                    // An amount entered without a quantity is rejected by the check below.
                    invoiceQty = default(decimal);

                    if (!invoiceMoney.Equals(DefaultNumberValue.PI))
                    {
                        return "请填写开票数量!";
                    }
                    else
                    {
                        invoiceMoney = default(decimal);
                    }
                }
            }

            // For a standard-currency bill the local invoice amount equals the original one.
            // Otherwise it is converted with the bill rate as calcType says, and a calcType that
            // matches neither case leaves it at 0.
            if (isStandardMoney)
            {
                calcMinusMoney = invoiceMoney;
            }
            else
            {
                switch ((CalcType)(bill.GetIntValue("calcType") ?? 0))
                {
                    case CalcType.OC_Division:
                        calcMinusMoney = ((decimal)(invoiceMoney / (decimal)currencyRate)).ToTotal();
                        break;
                    case CalcType.OC_Multiplication:
                        calcMinusMoney = ((decimal)(invoiceMoney * (decimal)currencyRate)).ToTotal();
                        break;
                }
            }

            // The original amount, local amount and quantity are written together, so all three
            // reflect the same branch.
            detail.SetPropertyValue("NInvoiceMoney", invoiceMoney);
            detail.SetPropertyValue("InvoiceMoney", calcMinusMoney);
            detail.SetPropertyValue("InvoiceQty", invoiceQty);
            return default;
        }

        public bool checkDecimalFractionLen(decimal num, int len)
        {
            // Counts fraction digits by scanning num.ToString() from the end, skipping trailing
            // zeros, until a '.' is met. It returns false only when a '.' was found and more than
            // len digits were counted, so 12.3400 with len 2 passes and 1.234 with len 2 fails.
            // decimal.ToString uses the current culture, so with another separator no '.' is found
            // and the value passes.
            var strNum = num.ToString();
            int i = 0;
            bool isChanged = false;
            bool isFound = false;
            for (var index = strNum.Length - 1; index > 0; index--)
            {
                if (strNum[index] == '0' && !isChanged)
                {
                    continue;
                }
                if (strNum[index] == '.')
                {
                    isFound = true;
                    break;
                }
                i = i + 1;
                isChanged = true;
            }

            if (i > len && isFound)
            {
                return false;
            }
            return true;
        }

        public bool CheckIntegerLen(decimal num, int len)
        {
            // Returns true when the part before '.' is longer than len, so true means too many
            // integer digits. The string length is used, so a minus sign counts as a digit: -12345
            // has length 6.
            var strNum = num.ToString();
            if (strNum.IndexOf('.') == -1 && strNum.Length > len)
            {
                return true;
            }
            if (strNum.IndexOf('.') != -1 && strNum.Substring(0, strNum.IndexOf('.')).Length > len)
            {
                return true;
            }
            return false;
        }

        public bool CheckDecimalFractionLenByType(decimal num, NumberType type)
        {
            // Looks up the configured decimal places for the type and applies
            // checkDecimalFractionLen. Tax and TranslateRate have no case and return false
            // whatever the value.
            switch (type)
            {
                case NumberType.Qty:
                    return checkDecimalFractionLen(num, DigitConfigSetting.GetRountDigit(TelriDor.DigitType.Qty));
                case NumberType.Price:
                    return checkDecimalFractionLen(num, DigitConfigSetting.GetRountDigit(TelriDor.DigitType.Price));
                case NumberType.DiscountRate:
                    return checkDecimalFractionLen(num, DigitConfigSetting.GetRountDigit(TelriDor.DigitType.Discount));
                case NumberType.Total:
                    return checkDecimalFractionLen(num, DigitConfigSetting.GetRountDigit(TelriDor.DigitType.Total));
                case NumberType.ExchangeRate:
                    return checkDecimalFractionLen(num, DigitConfigSetting.GetRountDigit(TelriDor.DigitType.ExchangeRate));
                case NumberType.Percentage:
                    return checkDecimalFractionLen(num, DigitConfigSetting.GetRountDigit(TelriDor.DigitType.Percentage));
                default:
                    return false;
            }
        }

        public bool CheckDecimalSizeByType(decimal num, NumberType type)
        {
            // Unlike CheckNumberSize, a value equal to the limit passes here and only values above
            // it fail. Percentages must lie between 0 and 100 inclusive, and types without a case
            // return false.
            switch (type)
            {
                case NumberType.Qty:
                case NumberType.Price:
                case NumberType.DiscountRate:
                case NumberType.ExchangeRate:
                    return num > MaxValuePriceQty ? false : true;
                case NumberType.Total:
                    return num > MaxValueTotal ? false : true;
                case NumberType.Percentage:
                    return num > 100 || num < 0 ? false : true;
                default:
                    return false;
            }
        }

        public decimal Round(decimal sor, int digit)
        {
            // Rounds halves away from zero, so 2.345 to two digits gives 2.35 and -2.345 gives
            // -2.35, where Math.Round's default would give 2.34.
            return Math.Round(sor, digit, MidpointRounding.AwayFromZero);
        }

        public decimal priceRound(decimal sor)
        {
            // The rounding helpers below only forward to the ToPrice, ToTotal, ToQty and
            // ToDiscount extensions; taxRound uses the exchange-rate rounding.
            return sor.ToPrice();
        }

        public decimal totalRound(decimal sor)
        {
            return sor.ToTotal();
        }

        public decimal qtyRound(decimal sor)
        {
            return sor.ToQty();
        }

        public decimal discountRound(decimal sor)
        {
            return sor.ToDiscount();
        }

        public decimal taxRound(decimal sor)
        {
            return sor.ToExchangeRate();
        }

        public Boolean CheckInt(decimal sor)
        {
            // Convert.ToInt64 rounds to the nearest integer, so the comparison holds only for
            // values with no fractional part. Values outside the long range throw
            // OverflowException.
            var i = Convert.ToInt64(sor);
            if (sor.Equals(i))
            {
                return true;
            }
            return false;
        }

        public bool CheckNumbers(string sor, out decimal values)
        {
            // decimal.TryParse uses the current culture, so the decimal and group separators it
            // accepts follow that culture.
            return decimal.TryParse(sor, out values);
        }

        public string ProcessNTotal(decimal nTotal, out decimal total, CalcType calcType,decimal currencyRate)
        {
            total = default(decimal);
            // Validates an original-currency total and converts it to the local currency. Zero,
            // negative, over-precise or over-limit input returns a message and leaves total at 0.
            if(nTotal == decimal.Zero)
            {
                return "原币金额不能为空或为零!";
            }

            if (nTotal < decimal.Zero)
            {
                return "原币金额不能小于0!";
            }

            if (!CheckNumberLength(nTotal, NumberType.Total))
            {
                return $"原币金额小数位数不能大于{GetDigitByType(NumberType.Total)}位!";
            }

            if (!CheckDecimalSizeByType(nTotal, NumberType.Total))
            {
                return "原币金额过大, 请确认后重试!";
            }


            // calcType 0 divides by the rate and any other value multiplies, so 100 at rate 4
            // gives 25 or 400. Dividing by a zero rate throws DivideByZeroException.
            if ((int)calcType == 0)
            {
                total = nTotal / currencyRate;
            }
            else
            {
                total = nTotal * currencyRate;
            }
            total = total.ToTotal();

            // The converted total is checked again, because multiplying by a large rate can push
            // it past the limit.
            if (!CheckDecimalSizeByType(total, NumberType.Total))
            {
                return "本币金额过大, 请调整原币金额后重试!";
            }
            return default;
        }

        public string CalNTotal(decimal nTotal, out decimal total, CalcType calcType, decimal currencyRate)
        {
            total = default(decimal);

            // Same conversion as ProcessNTotal but without its input checks. The total is computed
            // and rounded before the size test, so it is set even when a message is returned.
            if ((int)calcType == 0)
            {
                total = nTotal / currencyRate;
            }
            else
            {
                total = nTotal * currencyRate;
            }
            total = total.ToTotal();

            if (!CheckDecimalSizeByType(nTotal, NumberType.Total))
            {
                return "本币金额过大, 请调整原币金额后重试!";
            }
            return default;
        }

        /// <summary>
        /// 检查数据列
        /// </summary>
        /// <param name="type"></param>
        /// <param name="columnName"></param>
        /// <param name="isRequired"></param>
        /// <returns></returns>
        public string CheckNumberColumn(NumberType type, string value, string columnName = "", bool isRequired = true)
        {
            // Checks one raw cell. An optional cell passes when it is empty or exactly "0"; a
            // value such as "0.00" is not caught here and goes on to the zero test below.
            if (!isRequired && string.IsNullOrEmpty(value))
            {
                return default;
            }

            if (!isRequired && value == "0")
            {
                return default;
            }

            // Fills in the default label for the type when no column name was given.
            columnName = SetColumnName(type, columnName);

            if (isRequired && string.IsNullOrEmpty(value))
            {
                return "【" + columnName + "】未填写!";
            }

            decimal values = default(decimal);
            if (!this.CheckNumbers(value, out values))
            {
                return "【" + columnName + "】请输入正确的数字格式!";
            }

            if (values < decimal.Zero)
            {
                return "【" + columnName + "】不能小于零!";
            }

            // Zero is allowed only for tax and discount rates; every other type must be positive.
            if (values == decimal.Zero && type != NumberType.Tax && type != NumberType.DiscountRate)
            {
                return "【" + columnName + "】不能等于零!";
            }

            if (!this.CheckNumberLength(values, type))
            {
                return "【" + columnName + "】小数不能大于" + GetDigitByType(type) + "位!";
            }

            // Discount rates skip the size test, so here they are limited only by sign and decimal
            // places.
            if (!this.CheckNumberSize(values, type) && type != NumberType.DiscountRate)
            {
                return "【" + columnName + "】必须小于" + GetMaxValeByType(type) + "!";
            }

            return default(string);
        }

        /// <summary>
        /// 检车数字列
        /// </summary>
        /// <param name="type"></param>
        /// <param name="values"></param>
        /// <param name="columnName"></param>
        /// <param name="isRequired"></param>
        /// <returns></returns>
        public string CheckNumberColumn(NumberType type, decimal values, string columnName = "", bool isRequired = true)
        {
            // An optional value passes when it is zero. Otherwise it must be positive, even for
            // tax and discount (unlike the string overload), have no more decimals than the
            // setting allows and stay below the limit.
            if (!isRequired && values == decimal.Zero)
            {
                return default;
            }
            columnName = SetColumnName(type, columnName);
            if (values <= decimal.Zero)
            {
                return "【" + columnName + "】不能小于等于零!";
            }

            if (!this.CheckNumberLength(values, type))
            {
                return "【" + columnName + "】小数不能大于" + GetDigitByType(type) + "位!";
            }

            if (!this.CheckNumberSize(values, type))
            {
                return "【" + columnName + "】最大值为" + GetMaxValeByType(type) + "!";
            }
            return default(string);
        }

        /// <summary>
        /// 检查数字长度
        /// </summary>
        /// <param name="value"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public bool CheckNumberLength(string value, int length)
        {
            // Counts the characters after the first '.', trailing zeros included, so "1.230" with
            // length 2 fails. A value starting with '.' has index 0 and passes without being
            // measured.
            var index = value.IndexOf('.');

            if (index > 0)
            {
                if (value.Length - index - 1 > length)
                {
                    return false;
                }
                return true;
            }
            return true;
        }

        /// <summary>
        /// 检查数字长度
        /// </summary>
        /// <param name="value"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool CheckNumberLength(decimal value, NumberType type, int digtialLength = 0)
        {
            // The allowed decimal places come from configuration for the type, unless
            // digtialLength is positive, in which case it overrides them.
            var digit = DigitConfigSetting.GetRountDigit(GetDigitType(type));
            if (digtialLength > 0)
            {
                digit = digtialLength;
            }

            // The value is split on '.'. decimal.ToString follows the current culture, and a value
            // without '.' counts as having no fraction and passes.
            var values = value.ToString().Split('.');
            if (values.Length == 1)
            {
                return true;
            }

            // Fraction strings longer than nine characters are rejected before int.Parse, which
            // keeps that parse within int range.
            if (values[1].Replace(@"0+?$", "").Length > 9)
            {
                return false;
            }

            // When no decimal places are allowed, an all-zero fraction such as 5.00 still passes.
            var d = int.Parse(values[1]);
            if (digit == 0 && d == 0)
            {
                return true;
            }

            // Trailing zeros do not count: 1.2300 with two places has fraction 23 and passes,
            // while 1.234 fails.
            if (digit < values[1].TrimEnd('0').Length)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 检查值长度
        /// </summary>
        /// <param name="value"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool CheckNumberSize(decimal value, NumberType type)
        {
            // Passes only values strictly below the type's limit, so a tax of 100 or a discount of
            // 10 fails. Negative values pass and are left to the callers. A type whose limit is 0,
            // such as TranslateRate, fails for every non-negative value.
            return value >= this.GetMaxValeByType(type) ? false : true;
        }

        public DigitType GetDigitType(NumberType type)
        {
            // Maps the number type to its digit setting; Qty and any unlisted value use the
            // quantity setting.
            var digit = DigitType.Qty;
            switch (type)
            {
                case NumberType.Price:
                    digit = DigitType.Price;
                    break;
                case NumberType.Total:
                    digit = DigitType.Total;
                    break;
                case NumberType.Tax:
                    digit = DigitType.Tax;
                    break;
                case NumberType.DiscountRate:
                    digit = DigitType.Discount;
                    break;
                case NumberType.ExchangeRate:
                    digit = DigitType.ExchangeRate;
                    break;
                case NumberType.Percentage:
                    digit = DigitType.Percentage;
                    break;
                case NumberType.TranslateRate:
                    digit = DigitType.TranslateRate;
                    break;
                default:
                    digit = DigitType.Qty;
                    break;
            }
            return digit;
        }

        public int GetDigitByType(NumberType type)
        {
            // The configured decimal places for the type, used by the length checks and quoted in
            // the error messages.
            return DigitConfigSetting.GetRountDigit(GetDigitType(type));
        }

        public decimal GetMaxValeByType(NumberType type)
        {
            // Quantities, prices and totals share MaxValuePriceQty; totals here do not use
            // MaxValueTotal, which has the same value. TranslateRate falls to the default and gets
            // 0.
            switch (type)
            {
                case NumberType.Qty:
                case NumberType.Price:
                case NumberType.Total:
                    return this.MaxValuePriceQty;
                case NumberType.DiscountRate:
                    return this.MaxValueDiscount;
                case NumberType.Tax:
                    return this.MaxValueTax;
                case NumberType.ExchangeRate:
                    return this.MaxValueRate;
                case NumberType.Percentage:
                    return 100;
                default:
                    return decimal.Zero;
            }
        }

        private string SetColumnName(NumberType type, string columnName)
        {
            // A given column name is kept as it is. Otherwise a default label is chosen by type,
            // with the quantity label used for TranslateRate and anything unlisted.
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
                    case NumberType.Percentage:
                        columnName = "比例";
                        break;
                    default:
                        columnName = "数量";
                        break;
                }
            }
            return columnName;
        }

        /// <summary>
        /// 格式化数值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="detail"></param>
        /// <returns></returns>
        public void FormatNumberProcess<T>(T detail)
        {
            // Price and amount fields are formatted only for rows with a PriceInfo value; the
            // quantity, invoice and settled fields are formatted for every row.
            if (detail.GetDecimalValue("PriceInfo") != null)
            {
                detail.FormatPrice("MPrice");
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
            }

            detail.FormatQty("Qty");
            detail.FormatQty("FloatQty");
            detail.FormatQty("InvoiceQty");
            detail.FormatTotal("NInvoiceMoney");
            detail.FormatTotal("InvoiceMoney");
            detail.FormatQty("CompleteQty");
        }


    }
}

/*
 * Extension methods that apply the DigitConfigSetting formatting to numbers, one method per
 * DigitType for decimal and for double. The Display methods build on them. Each reads the show
 * type for its DigitType, then either trims trailing zeros from the formatted value or renders it
 * with an "N" format whose digit count comes from GetRountDigit. FormatNumberZero and
 * FormatNumberZeroNew stand apart: they format database values at a given precision without
 * reading the digit settings.
 */
using System;
using TelriDor;
using TelriDor.Web.Caches;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.Config
{
    public static class DigitConfigExtension
    {
        /// <summary>
        /// Each To* method passes the value straight to FormattingData with its DigitType, so a
        /// change to the configured digits changes every caller's result at once.
        /// </summary>
        public static decimal ToQty(this decimal _this)
        {
            return DigitConfigSetting.FormattingData(_this, DigitType.Qty);
        }

        public static double ToQty(this double _this)
        {
            return DigitConfigSetting.FormattingData(_this, DigitType.Qty);
        }

        public static decimal ToPrice(this decimal _this)
        {
            return DigitConfigSetting.FormattingData(_this, DigitType.Price);
        }

        /// <summary>
        /// A null price is formatted as zero rather than passed on, so the result is never null.
        /// </summary>
        public static decimal ToPriceFormatting(this decimal? _this)
        {
            return DigitConfigSetting.FormattingData(_this ?? decimal.Zero, DigitType.Price);
        }

        public static double ToPrice(this double _this)
        {
            return DigitConfigSetting.FormattingData(_this, DigitType.Price);
        }

        public static decimal ToTotal(this decimal _this)
        {
            return DigitConfigSetting.FormattingData(_this, DigitType.Total);
        }

        /// <summary>
        /// Same null-to-zero rule as ToPriceFormatting, applied to totals.
        /// </summary>
        public static decimal ToTotalFormatting(this decimal? _this)
        {
            return DigitConfigSetting.FormattingData(_this ?? decimal.Zero, DigitType.Total);
        }

        public static double ToTotal(this double _this)
        {
            return DigitConfigSetting.FormattingData(_this, DigitType.Total);
        }

        public static decimal ToDiscount(this decimal _this)
        {
            return DigitConfigSetting.FormattingData(_this, DigitType.Discount);
        }

        public static double ToDiscount(this double _this)
        {
            return DigitConfigSetting.FormattingData(_this, DigitType.Discount);
        }

        public static decimal ToTax(this decimal _this)
        {
            return DigitConfigSetting.FormattingData(_this, DigitType.Tax);
        }

        public static double ToTax(this double _this)
        {
            return DigitConfigSetting.FormattingData(_this, DigitType.Tax);
        }

        public static decimal ToExchangeRate(this decimal _this)
        {
            return DigitConfigSetting.FormattingData(_this, DigitType.ExchangeRate);
        }

        public static double ToExchangeRate(this double _this)
        {
            return DigitConfigSetting.FormattingData(_this, DigitType.ExchangeRate);
        }

        public static decimal ToPercentage(this decimal _this)
        {
            return DigitConfigSetting.FormattingData(_this, DigitType.Percentage);
        }

        public static double ToPercentage(this double _this)
        {
            return DigitConfigSetting.FormattingData(_this, DigitType.Percentage);
        }

        /// <summary>
        /// The decimal overload carries a Decimal suffix, unlike its double counterpart
        /// ToTranslateRate, so callers must use this exact name.
        /// </summary>
        public static decimal ToTranslateRateDecimal(this decimal _this)
        {
            return DigitConfigSetting.FormattingData(_this, DigitType.TranslateRate);
        }

        public static double ToTranslateRate(this double _this)
        {
            return DigitConfigSetting.FormattingData(_this, DigitType.TranslateRate);
        }

        public static string ToQtyDisplay(this decimal v)
        {
            // Show type 0 drops trailing zeros after rounding; any other show type pads to a fixed
            // count of decimal places with group separators. For example, 2 digits gives 1234.5 as
            // "1,234.50".
            if (DigitConfigSetting.GetShowType(DigitType.Qty) == 0)
            {
                return TrimEnd(v.ToQty().ToString());
            }
            // GetDisplayFormatter is read with the same DigitType, so the fixed-format branch
            // shows the configured digit count.
            return v.ToQty().ToString(GetDisplayFormatter(DigitType.Qty));
        }

        public static string ToPriceDisplay(this decimal v)
        {
            if (DigitConfigSetting.GetShowType(DigitType.Price) == 0)
            {
                return TrimEnd(v.ToPrice().ToString());
            }
            return v.ToPrice().ToString(GetDisplayFormatter(DigitType.Price));
        }

        public static string ToTotalDiaplay(this decimal v)
        {
            if (DigitConfigSetting.GetShowType(DigitType.Total) == 0)
            {
                return TrimEnd(v.ToTotal().ToString());
            }
            return v.ToTotal().ToString(GetDisplayFormatter(DigitType.Total));
        }

        public static string ToDiscountDisplay(this decimal v)
        {
            if (DigitConfigSetting.GetShowType(DigitType.Discount) == 0)
            {
                return TrimEnd(v.ToDiscount().ToString());
            }
            return v.ToDiscount().ToString(GetDisplayFormatter(DigitType.Discount));
        }

        public static string ToTaxDisplay(this decimal v)
        {
            if (DigitConfigSetting.GetShowType(DigitType.Tax) == 0)
            {
                return TrimEnd(v.ToTax().ToString());
            }
            return v.ToTax().ToString(GetDisplayFormatter(DigitType.Tax));
        }

        public static string ToExchangeRateDisplay(this decimal v)
        {
            if (DigitConfigSetting.GetShowType(DigitType.ExchangeRate) == 0)
            {
                return TrimEnd(v.ToExchangeRate().ToString());
            }
            return v.ToExchangeRate().ToString(GetDisplayFormatter(DigitType.ExchangeRate));
        }

        public static string ToPercentageDisplay(this decimal v)
        {
            if (DigitConfigSetting.GetShowType(DigitType.Percentage) == 0)
            {
                return TrimEnd(v.ToPercentage().ToString());
            }
            return v.ToPercentage().ToString(GetDisplayFormatter(DigitType.Percentage));
        }

        /// <summary>
        /// Unlike the Display methods, this applies no digit setting and looks only for a '.'
        /// character. A culture whose ToString writes a comma leaves the value untouched.
        /// </summary>
        public static string ToTrimEnd(this decimal v)
        {
            string vstr = v.ToString();
            // Only strings that contain a point are trimmed, so "100" stays "100" and "1.50"
            // becomes "1.5".
            if (vstr.Contains("."))
                vstr = vstr.TrimEnd('0').TrimEnd('.');
            return vstr;
        }

        private static string GetDisplayFormatter(DigitType type)
        {
            // A standard numeric "N" format, for example "N3" for 3 digits.
            return "N" + DigitConfigSetting.GetRountDigit(type);
        }

        /// <summary>
        /// Trace: "12.500" loses its zeros to become "12.5". "3.000" becomes "3." and then "3". A
        /// string with no point, such as "100", is returned before any zero is removed.
        /// </summary>
        static string TrimEnd(string v)
        {
            if (string.IsNullOrEmpty(v)) return v;
            if (v.IndexOf('.') == -1) return v;
            v = v.TrimEnd('0');
            // Guards the index read below in case trimming left nothing.
            if (string.IsNullOrEmpty(v)) return v;
            // Removes a point left at the end, so "12." becomes "12".
            if (v[v.Length - 1] != '.') return v;
            return v.Remove(v.Length - 1);
        }

        /// <summary>
        /// Unlike FormatNumberZeroNew, this is not an extension method. Example: number 1234.5 with
        /// zero 3 is treated as 4 and gives "1,234.5000" under a culture that groups with ','.
        /// </summary>
        public static string FormatNumberZero(object number, int zero)
        {
            // Any precision other than 2 or 4 is treated as 4.
            if (zero != 2 && zero != 4) zero = 4;
            // DBNull is tested first so that it never reaches Convert.ToDecimal, which throws on
            // it.
            if (number == DBNull.Value) return "0";
            // Values that round to zero at the chosen precision return a plain "0". "N" uses the
            // culture's default number of decimals.
            if ((zero == 2 && Convert.ToDecimal(number).ToString("N") == "0.00") || (zero == 4 && Convert.ToDecimal(number).ToString("N4") == "0.0000"))
                return "0";
            else
                return (zero == 2 ? Convert.ToDecimal(number).ToString("N") : Convert.ToDecimal(number).ToString("N4"));
        }

        /// <summary>
        /// 自定义保留小数
        /// </summary>
        /// <param name="number"></param>
        /// <param name="zero"></param>
        /// <returns></returns>
        public static string FormatNumberZeroNew(this object number, int zero)
        {
            // Unlike FormatNumberZero, zero values are not collapsed, and the precision is used as
            // given.
            if (number == DBNull.Value) return "0";
            // Precision 2 uses plain "N", which follows the culture's default decimal count rather
            // than forcing two.
            if (zero == 2)
                return Convert.ToDecimal(number).ToString("N");
            // Any other precision is used directly; for example, zero 3 formats 5 as "5.000".
            return Convert.ToDecimal(number).ToString("N" + zero);
        }
    }
}

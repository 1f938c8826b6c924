/*
 * Rounds decimals using the current account's per-type digit counts from CacheDigit, and converts
 * amounts to the base currency with CacheCurrency rates.
 */
using Ac.Core.Cache;
using Ac.Model.S3;

namespace System
{
    /// <summary>
    /// 金额、单价按当前账套的小数位数精度(CacheDigit)四舍五入
    /// </summary>
    public static class DecimalExtension
    {
        /// <summary>
        /// 按金额精度取舍
        /// </summary>
        public static decimal ToTotal(this decimal value)
        {
            return Round(value, S3DigitKey.Total);
        }

        /// <summary>
        /// 按单价精度取舍
        /// </summary>
        public static decimal ToPrice(this decimal value)
        {
            return Round(value, S3DigitKey.Price);
        }

        /// <summary>
        /// 按百分比精度取舍
        /// </summary>
        public static decimal ToPercentage(this decimal value)
        {
            return Round(value, S3DigitKey.Percentage);
        }

        /// <summary>
        /// 原币金额按币种 cid 的汇率折成本位币金额，再按金额精度取舍
        /// </summary>
        public static decimal ToTotalB(this decimal value, int cid)
        {
            // Single throws when no currency, or more than one, has this cid.
            var currency = CacheCurrency.Data.Single(p => p.cid == cid);
            // For example, 100 at rate 6.5 gives 650, then rounded to the Total digits.
            return (value * currency.rate).ToTotal();
        }

        private static decimal Round(decimal value, string digitKey)
        {
            // The key must exist in CacheDigit or a KeyNotFoundException is thrown. Rounding is
            // away from zero, so 2.345 at 2 digits gives 2.35 and -2.345 gives -2.35.
            return Math.Round(value, CacheDigit.Data[digitKey].Digits, MidpointRounding.AwayFromZero);
        }
    }
}

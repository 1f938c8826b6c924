/*
 * Rounds decimals to the number of decimal places configured for the current session, chosen per
 * DigitType. GetRountDigit and GetShowType each fetch the session, read the cached digit settings
 * for that session's database, company and account, and pick one key per DigitType. Each step that
 * yields nothing falls back to a fixed default. RoundTo uses GetRountDigit, the To* helpers fix
 * the DigitType, and ToFix rounds to a caller-given count without touching the cache.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Caches;
using TelriDor.Web.FrameWorks;
using System;

namespace TelriDor.Web.Core.NumericCalculator
{
    public static class NumericCalculatorExtensions
    {
        /// <summary>
        /// Both dependencies are resolved once, when the class is first used, and are shared by
        /// every later call; each call still reads whichever session is current at that moment.
        /// </summary>
        private static ICacheDefineManager defineManager;
        private static ITelriDorSession session;
        static NumericCalculatorExtensions()
        {
            defineManager = IocInstance.Resolve<ICacheDefineManager>("");
            session = IocInstance.Resolve<ITelriDorSession>("");
        }
        /// <summary>
        /// 获取对应的控制小数点位数
        /// </summary>
        /// <param name="digitType"></param>
        /// <returns></returns>
        public static int GetRountDigit(this DigitType digitType)
        {
            // No session, no cache entry, or a payload that is not an IHashObject each give 8
            // decimal places.
            var sess = session.GetSession();
            if (sess == null)
                return 8;
            // The cache key combines the Digit item with the session's database, company and
            // account IDs, so precision can differ per account.
            var result = defineManager.GetData(ClientCacheKeyItems.Digit.ToString(), sess.DataBase, sess.CompanyID, sess.AccountID, 0);
            if (result == null)
                return 8;
            // The cast is a direct cast, so a result of another type throws instead of falling
            // back to 8.
            var hsasControl = ((CacheDataResult<object>)result).Data as IHashObject;
            if (hsasControl == null)
                return 8;
            // DigitType values without a case below also return 8, because the default branch
            // leaves this unchanged.
            int digit = 8;
            switch (digitType)
            {
                case DigitType.Qty:
                    digit = hsasControl.GetValue("qty", 8);
                    break;
                case DigitType.Discount:
                    digit = hsasControl.GetValue("discount", 8);
                    break;
                case DigitType.ExchangeRate:
                    digit = hsasControl.GetValue("exchangerate", 8);
                    break;
                case DigitType.Percentage:
                    digit = hsasControl.GetValue("percentage", 8);
                    break;
                case DigitType.Price:
                    digit = hsasControl.GetValue("price", 8);
                    break;
                case DigitType.Tax:
                    digit = hsasControl.GetValue("tax", 8);
                    break;
                case DigitType.Total:
                    // Total is the only type here that passes 2 rather than 8 as the fallback;
                    // with 2 places, 12.345 rounds to 12.35.
                    digit = hsasControl.GetValue("total", 2);
                    break;
                case DigitType.TranslateRate:
                    digit = hsasControl.GetValue("translaterate", 8);
                    break;
                default:
                    break;
            }
            return digit;
        }
        /// <summary>
        /// 获取对应的控制小数点类型
        /// </summary>
        /// <param name="digitType"></param>
        /// <returns></returns>
        public static int GetShowType(this DigitType digitType)
        {
            // Same lookup path as GetRountDigit, but it reads the numberformat* keys and uses 0 as
            // every fallback, including for unlisted DigitType values.
            var sess = session.GetSession();
            if (sess == null)
                return 0;
            var result = defineManager.GetData(ClientCacheKeyItems.Digit.ToString(), sess.DataBase, sess.CompanyID, sess.AccountID, 0);
            if (result == null)
                return 0;
            var hsasControl = ((CacheDataResult<object>)result).Data as IHashObject;
            if (hsasControl == null)
                return 0;
            int digit = 0;
            switch (digitType)
            {
                case DigitType.Qty:
                    digit = hsasControl.GetValue("numberformatqty", 0);
                    break;
                case DigitType.Discount:
                    digit = hsasControl.GetValue("numberformatdiscount", 0);
                    break;
                case DigitType.ExchangeRate:
                    digit = hsasControl.GetValue("numberformatexchangerate", 0);
                    break;
                case DigitType.Percentage:
                    digit = hsasControl.GetValue("numberformatpercentage", 0);
                    break;
                case DigitType.Price:
                    digit = hsasControl.GetValue("numberformatprice", 0);
                    break;
                case DigitType.Tax:
                    digit = hsasControl.GetValue("numberformattax", 0);
                    break;
                case DigitType.Total:
                    digit = hsasControl.GetValue("numberformattotal", 0);
                    break;
                case DigitType.TranslateRate:
                    digit = hsasControl.GetValue("numberformattranslaterate", 0);
                    break;
                default:
                    break;
            }
            return digit;
        }
        /// <summary>
        ///  将数字根据当前小数位配置进行四舍五入.对应JS中BVal.DataFormt方法.
        /// <para>当前功能低内存,吞吐量低.建议使用Math.Round方法代替</para>
        /// </summary>
        /// <param name="value"></param>
        /// <param name="digitType"></param>
        /// <param name="roundType">四舍五入的模式</param>
        /// <returns></returns>
        public static decimal RoundTo(this decimal value, DigitType digitType, MidpointRounding roundType = MidpointRounding.AwayFromZero)
        {
            // Delegates to the nullable overload so both share the same lookup, rounding mode and
            // error handling.
            var v = RoundTo((decimal?)value, digitType, roundType);
            if (!v.HasValue)
                return 0;
            return v.Value;
        }
        /// <summary>
        ///  将数字根据当前小数位配置进行四舍五入.对应JS中BVal.DataFormt方法.
        /// <para>当前功能低内存,吞吐量低.建议使用Math.Round方法代替</para>
        /// </summary>
        /// <param name="value"></param>
        /// <param name="digitType"></param>
        /// <param name="roundType">四舍五入的模式</param>
        /// <returns></returns>
        public static decimal? RoundTo(this decimal? value, DigitType digitType, MidpointRounding roundType = MidpointRounding.AwayFromZero)
        {
            // Null passes through unchanged rather than becoming 0.
            if (value == null)
                return null;
            try
            {
                decimal a = Convert.ToDecimal(value);
                // Every call reads the session and cache again; nothing is cached in this class
                // between calls.
                int roundDigit = GetRountDigit(digitType);
                // With AwayFromZero and 2 places, 2.345 becomes 2.35; passing
                // MidpointRounding.ToEven would give 2.34.
                return Math.Round(a, roundDigit, roundType);
            }
            catch
            {
                // Any failure, such as a cached digit count outside Math.Round's 0–28 range or a
                // failed lookup, returns the input unrounded instead of throwing.
                return value;
            }
        }
        /// <summary>
        /// 折扣
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static decimal ToDiscount(this decimal v)
        {
            // Each To* pair below fixes one DigitType and keeps the AwayFromZero default. For
            // example, ToTotal on 1.005 with 2 total places gives 1.01.
            return v.RoundTo(DigitType.Discount);
        }
        public static decimal? ToDiscount(this decimal? v)
        {
            return v.RoundTo(DigitType.Discount);
        }

        /// <summary>
        /// 数量
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static decimal ToQty(this decimal v)
        {
            return v.RoundTo(DigitType.Qty);
        }
        public static decimal? ToQty(this decimal? v)
        {
            return v.RoundTo(DigitType.Qty);
        }

        /// <summary>
        /// 单价
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static decimal ToPrice(this decimal v)
        {
            return v.RoundTo(DigitType.Price);
        }
        public static decimal? ToPrice(this decimal? v)
        {
            return v.RoundTo(DigitType.Price);
        }

        /// <summary>
        /// 总额
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static decimal ToTotal(this decimal v)
        {
            return v.RoundTo(DigitType.Total);
        }
        public static decimal? ToTotal(this decimal? v)
        {
            return v.RoundTo(DigitType.Total);
        }

        /// <summary>
        /// 税率
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static decimal ToTax(this decimal v)
        {
            return v.RoundTo(DigitType.Tax);
        }
        public static decimal? ToTax(this decimal? v)
        {
            return v.RoundTo(DigitType.Tax);
        }

        /// <summary>
        /// 换算率
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static decimal ToTranslateRate(this decimal v)
        {
            return v.RoundTo(DigitType.TranslateRate);
        }
        public static decimal? ToTranslateRate(this decimal? v)
        {
            return v.RoundTo(DigitType.TranslateRate);
        }

        /// <summary>
        /// Skips the session and cache entirely. A roundDigit outside 0–28 makes Math.Round throw
        /// here, unlike the nullable overload below.
        /// </summary>
        public static decimal ToFix(this decimal v, int roundDigit)
        {
            return Math.Round(v, roundDigit, MidpointRounding.AwayFromZero);
        }

        public static decimal? ToFix(this decimal? v, int roundDigit)
        {
            // Null stays null, matching RoundTo.
            if (v == null)
                return null;
            try
            {
                return Math.Round(Convert.ToDecimal(v), roundDigit, MidpointRounding.AwayFromZero);
            }
            catch
            {
                // On any exception the value comes back unrounded, so an invalid roundDigit yields
                // the input instead of an error.
                return v;
            }
        }
    }
}

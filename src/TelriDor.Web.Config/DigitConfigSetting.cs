/*
 * Rounds and formats decimal and double values by numeric category, using per-tenant digit
 * settings held in the application cache. The Setting property fetches the tenant's hash of
 * options. GetRountDigit and GetShowType each read that hash again to pick a count of decimal
 * places and a display style for a DigitType. FormattingData and FormaDigit combine those lookups
 * with midpoint-away-from-zero rounding. InvalidateCache removes the cached entry so the next read
 * reloads it, either for the current session or for a given tenant and company.
 */
using System;

namespace TelriDor.Web.Config
{
    using Galbenia.Web.Script;
    using TelriDor.Web.Caches;

    public static class DigitConfigSetting
    {
        /// <summary>
        /// Cache key for the digit settings; both InvalidateCache overloads remove entries under
        /// this same key, so reads and removals stay aligned.
        /// </summary>
        public static string Key => ClientCacheKeyItems.Digit.ToString();

        /// <summary>
        /// 租户配置数据
        /// </summary>
        public static IHashObject Setting
        {
            get
            {
                // The lookup is scoped by the tenant of the current user session, so each tenant
                // reads its own digit settings.
                var cacheResult = AppCache.Get(Key, new global::TelriDor.Runtime.Session.UserContext().ToSessionTenant());
                // On a miss, an empty hash is built locally instead of returning null, and it is
                // not put into the cache, so every miss repeats the lookup.
                if (cacheResult == null)
                {
                    cacheResult = new CacheDataResult();
                    cacheResult.Data = new HashObject();
                    cacheResult.Version = DateTime.Now;
                }
                var result = cacheResult.Data as IHashObject;
                return result;
            }
        }

        /// <summary>
        /// 失效缓存
        /// </summary>
        public static void InvalidateCache()
        {
            var items = AppCache.CacheMgrs;
            // Removes the current session's entry, passing the account id in the tenant position
            // along with the company id; nothing happens when CacheMgrs is null.
            items?.Remove(Key, 0, SessionManager.AccountId(), SessionManager.CompanyID);
        }

        public static void InvalidateCache(int tenantId, long companyID)
        {
            var items = AppCache.CacheMgrs;
            // Same removal for an explicit tenant and company, so a caller can clear another
            // tenant's entry without relying on the current session values.
            items?.Remove(Key, 0, tenantId, companyID);
        }

        //decimal 实例 按配置进位
        public static decimal FormattingData(decimal data, TelriDor.DigitType digitType)
        {
            var num = GetRountDigit(digitType);
            // AwayFromZero pushes a midpoint outward: with 2 places, 2.345 becomes 2.35 and -2.345
            // becomes -2.35, where default banker's rounding would give 2.34; Math.Round throws
            // ArgumentOutOfRangeException for a decimal digit count above 28.
            var newData = System.Math.Round(data, num, System.MidpointRounding.AwayFromZero);
            return newData;
        }

        //double 实例 按配置进位
        public static double FormattingData(double data, TelriDor.DigitType digitType)
        {
            var num = GetRountDigit(digitType);
            // For double, Math.Round accepts at most 15 digits and throws
            // ArgumentOutOfRangeException beyond that; a double midpoint may not be stored
            // exactly, so results can differ from the decimal overload.
            var newData = System.Math.Round(data, num, System.MidpointRounding.AwayFromZero);
            return newData;
        }

        /// <summary>
        /// 格式化 decimal数据
        /// </summary>
        /// <param name="data"></param>
        /// <param name="digitType">数值类型</param>
        /// <returns></returns>
        public static string FormaDigit(this decimal data, TelriDor.DigitType digitType)
        {
            //number.ToString("#0.000"); 将保留3位小数
            //数值为0时需要返回
            if (data == 0M)
            {
                // Zero returns "0" without reading settings, so it prints plainly even under the
                // fixed style, where "f3" would give "0.000".
                return "0";
            }
            var num = GetRountDigit(digitType);
            var showType = GetShowType(digitType);
            var formatStr = string.Empty;
            // Adds one optional digit placeholder per decimal place, so 3 places give the custom
            // format "#0.###".
            for (var i = 1; i <= num; i++)
            {
                formatStr += "#";
            }
            // Show type 0 drops trailing zeros (1.2 with 3 places prints "1.2"); any other value
            // pads to the fixed count with the "f" format (1.2 prints "1.200"); both use the
            // current culture's decimal separator.
            if (showType == 0)
            {
                return System.Math.Round(data, num, System.MidpointRounding.AwayFromZero).ToString("#0." + formatStr);
            }
            else
            {
                return System.Math.Round(data, num, System.MidpointRounding.AwayFromZero).ToString("f" + num);
            }
        }

        /// <summary>
        /// Same rounding and formatting as the decimal overload, but zero is not special-cased, so
        /// with 3 places 0 prints "0" under show type 0 and "0.000" under show type 1; it is also
        /// not declared as an extension method.
        /// </summary>
        public static string FormaDigit(double data, TelriDor.DigitType digitType)
        {
            //number.ToString("#0.000"); 将保留3位小数

            var num = GetRountDigit(digitType);
            var showType = GetShowType(digitType);
            var formatStr = string.Empty;
            for (var i = 1; i <= num; i++)
            {
                formatStr += "#";
            }
            if (showType == 0)
            {
                return System.Math.Round(data, num, System.MidpointRounding.AwayFromZero).ToString("#0." + formatStr);
            }
            else
            {
                return System.Math.Round(data, num, System.MidpointRounding.AwayFromZero).ToString("f" + num);
            }
        }

        /// <summary>
        /// 获得保留小数位数
        /// </summary>
        /// <param name="digitType"></param>
        /// <returns></returns>
        public static int GetRountDigit(TelriDor.DigitType digitType)
        {
            // Each call re-reads Setting, so one FormaDigit call makes two cache lookups.
            var settings = Setting;
            var digits = 0;
            switch (digitType)
            {
                case TelriDor.DigitType.Qty:
                    // Each key is read with 10 as its fallback; a DigitType not listed in the
                    // switch yields 0 places, so values round to whole numbers.
                    digits = settings.GetValue("qty", 10);
                    break;
                case DigitType.Discount:
                    digits = settings.GetValue("discount", 10);
                    break;
                case DigitType.ExchangeRate:
                    digits = settings.GetValue("exchangerate", 10);
                    break;
                case DigitType.Percentage:
                    digits = settings.GetValue("percentage", 10);
                    break;
                case TelriDor.DigitType.Price:
                    digits = settings.GetValue("price", 10);
                    break;
                case TelriDor.DigitType.Tax:
                    digits = settings.GetValue("tax", 10);
                    break;
                case TelriDor.DigitType.Total:
                    digits = settings.GetValue("total", 10);
                    break;
                case TelriDor.DigitType.TranslateRate:
                    digits = settings.GetValue("translaterate", 10);
                    break;
                default:
                    break;
            }
            return digits;
        }

        /// <summary>
        /// 获得格式化类型，0：#0.000格式，1：f3格式
        /// </summary>
        /// <param name="digitType"></param>
        /// <returns></returns>
        public static int GetShowType(TelriDor.DigitType digitType)
        {
            var settings = Setting;
            var digits = 0;
            switch (digitType)
            {
                case DigitType.Qty:
                    // The "numberformat" keys mirror the digit keys; the fallback 0 selects the
                    // "#0.###" style, and an unlisted DigitType also yields 0.
                    digits = settings.GetValue("numberformatqty", 0);
                    break;
                case DigitType.Discount:
                    digits = settings.GetValue("numberformatdiscount", 0);
                    break;
                case DigitType.ExchangeRate:
                    digits = settings.GetValue("numberformatexchangerate", 0);
                    break;
                case DigitType.Percentage:
                    digits = settings.GetValue("numberformatpercentage", 0);
                    break;
                case TelriDor.DigitType.Price:
                    digits = settings.GetValue("numberformatprice", 0);
                    break;
                case TelriDor.DigitType.Tax:
                    digits = settings.GetValue("numberformattax", 0);
                    break;
                case TelriDor.DigitType.Total:
                    digits = settings.GetValue("numberformattotal", 0);
                    break;
                case TelriDor.DigitType.TranslateRate:
                    digits = settings.GetValue("numberformattranslaterate", 0);
                    break;
                default:
                    break;
            }
            return digits;
        }
    }
}

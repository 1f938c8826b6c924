/*
 * Builds the lowercase string keys that identify cache entries, and reads the user-config and
 * digit-config caches for a session. Every key goes through the string overload of
 * ToCacheStartsWithKey. That overload joins the cache name, the IDs and a suffix with underscores.
 * ToCacheKey takes the IDs from a user context. The level-aware ToCacheKey zeroes the IDs below
 * the given ServerCacheLevel, so users who share that level share one key. UserConfig and
 * GetDigitConfig read their caches with a context whose user slot is 0, and each substitutes an
 * empty object when GetData returns null.
 */
using System.Linq;
using System.Text;
using Galbenia.Web.Script;
using TelriDor.Runtime.Session;
using System;

namespace TelriDor.Web.Caches
{
    public static class ICacheDefineManagerExtenstions
    {
        internal const string suffix_Entity = "entity";
        internal const string suffix_Object = "obj";

        /// <summary>
        /// The manager argument is not used. The extension only gives callers a way to reach the
        /// internal key builder, and its defaults of -1 leave out every ID segment.
        /// </summary>
        public static string ToCacheStartsWithKey(this ICacheDefineManager cacheDefineManager, string cacheName
            , long companyId = -1, int tenantId = -1, int userid = -1, string suffix = "")
        {
            return ToCacheStartsWithKey(cacheName, companyId, tenantId, userid, suffix);
        }


        /// <summary>
        /// Always includes all three IDs. For example, company 12, tenant 3, user 45 and cache name
        /// "Goods" give "goods_12_3_45_obj".
        /// </summary>
        public static string ToCacheKey(this IUserContext userContext, string cacheName, string suffix = suffix_Object)
        {
            if (userContext == null)
                throw new ArgumentNullException("userContext", "方法一：ToCacheKey()的参数(userContext)为NULL");
            return ToCacheStartsWithKey(cacheName, userContext.CompanyID, userContext.TenantId, userContext.UserId,
                suffix);
        }

        public static string ToCacheKey(this IUserContext userContext, ServerCacheLevel level, string cacheName,
            string suffix = suffix_Object)
        {
            if (userContext == null)
                throw new ArgumentNullException("userContext", "方法二：ToCacheKey()的参数(userContext)为NULL");
            var keyStr = new StringBuilder();
            var userid = userContext.UserId;
            var tenantID = userContext.TenantId;
            var companyID = userContext.CompanyID;
            // Program zeroes every ID, Company keeps only the company, and Tenant keeps the
            // company and tenant. Any other level keeps all three. For example, level Company with
            // company 12, tenant 3, user 45 and cache name "Goods" gives "goods_12_0_0_obj".
            if (level == ServerCacheLevel.Program)
            {
                userid = 0;
                tenantID = 0;
                companyID = 0;
            }
            if (level == ServerCacheLevel.Company)
            {
                userid = 0;
                tenantID = 0;
            }
            if (level == ServerCacheLevel.Tenant)
            {
                userid = 0;
            }
            return ToCacheStartsWithKey(cacheName, companyID, tenantID, userid, suffix);
        }

        internal static string ToCacheStartsWithKey(this string cacheName, long companyId = -1, int tenantId = -1, int userid = -1, string suffix = "")
        {
            var keyStr = new StringBuilder();
            keyStr.AppendFormat("{0}", cacheName);
            // Only negative values are left out. An ID of 0 still adds a "_0" segment, which keeps
            // the number and position of segments fixed for keys built from a user context.
            if (companyId >= 0) keyStr.AppendFormat(string.Format("_{0}",companyId));
            if (tenantId >= 0) keyStr.AppendFormat(string.Format("_{0}", tenantId));
            if (userid >= 0) keyStr.AppendFormat(string.Format("_{0}", userid));
            // The suffix is added only when it passes IsNotNullOrWhiteSpace, so the "" default
            // adds nothing.
            if (suffix.IsNotNullOrWhiteSpace()) keyStr.Append(string.Format("_{0}", suffix));
            // Lowercasing makes keys that differ only in case the same. Trim acts only on the ends
            // of the finished key.
            return keyStr.ToString().ToLower().Trim();
        }

        public static UserconfigNameEntity UserConfig(this ICacheDefineManager defineManager, ITelriDorSession session)
        {
            // A null session gives null here. A cache miss gives a new empty entity instead, so
            // callers must handle both outcomes.
            if (session == null) return null;
            var tenantID = session.TenantId;
            // Passes 0 as the last argument in place of a user, so the lookup is keyed by
            // database, company and tenant only.
            var userConfigData = new Runtime.Session.UserContext(session.DBName, session.CompanyID, session.TenantId, 0);
            var us = defineManager.GetData<UserconfigNameEntity>(ClientCacheKeyItems.UserConfig.ToString(), userConfigData);
            if (us == null) return new UserconfigNameEntity();
            return us.Data;
        }

        private static int GetRountDigit(this ICacheDefineManager defineManager, ITelriDorSession session, DigitType digitType)
        {
            var dgt = defineManager.GetDigitConfig(session);
            var int_rout = 0;
            // Each DigitType reads its own lowercase key, with 8 passed as the fallback. A
            // DigitType that is not listed leaves the result at 0.
            switch (digitType)
            {
                case DigitType.Qty:
                    int_rout = dgt.GetValue<int>("qty", 8);
                    break;
                case DigitType.Discount:
                    int_rout = dgt.GetValue<int>("discount", 8);
                    break;
                case DigitType.ExchangeRate:
                    int_rout = dgt.GetValue<int>("exchangerate", 8);
                    break;
                case DigitType.Percentage:
                    int_rout = dgt.GetValue<int>("percentage", 8);
                    break;
                case DigitType.Price:
                    int_rout = dgt.GetValue<int>("price", 8);
                    break;
                case DigitType.Tax:
                    int_rout = dgt.GetValue<int>("tax", 8);
                    break;
                case DigitType.Total:
                    int_rout = dgt.GetValue<int>("total", 8);
                    break;
                case DigitType.TranslateRate:
                    int_rout = dgt.GetValue<int>("translaterate", 8);
                    break;
            }
            return int_rout; 
        }

        public static IHashObject GetDigitConfig(this ICacheDefineManager defineManager, ITelriDorSession session)
        {
            // Like UserConfig, builds the context with 0 as the last argument. Unlike UserConfig,
            // this method does not check for a null session.
            var userConfigData = new Runtime.Session.UserContext(session.DBName, session.CompanyID, session.TenantId, 0);
            var digit = defineManager.GetData(ClientCacheKeyItems.Digit.ToString(), userConfigData);
            if (digit == null) return new HashObject();
            // Data is cast to IHashObject, so this method relies on the digit cache storing a hash
            // object. A missing entry returns an empty HashObject instead.
            return (IHashObject)digit.Data;
        }
    }
}

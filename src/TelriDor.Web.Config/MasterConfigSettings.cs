/*
 * Exposes master-level configuration values read from a single cached hash tied to the master
 * database name. Every property getter calls GetResult, which performs a fresh cache lookup, so
 * after InvalidateCache the next read reflects reloaded data. On a miss an empty hash stands in,
 * and each property passes its own fallback to GetValue.
 */
namespace TelriDor.Web.Config
{
    using TelriDor.Web.Caches;
    using Galbenia.Web.Script;

    public static class MasterConfigSettings
    {
        public static string Key => ClientCacheKeyItems.FxMasterConfig.ToString();

        private static IHashObject GetResult()
        {
            var cacheResult = AppCache.Get(Key, DbConnection.ConnectionUtils.GetFxMasterDBName, 0, 0, 0);
            if (cacheResult == null)
            {
                cacheResult = new CacheDataResult();
                cacheResult.Data = new HashObject();
                cacheResult.Version = System.DateTime.Now;
            }
            var result = cacheResult.Data as IHashObject;
            return result;
        }

        /// <summary>
        /// 失效缓存
        /// </summary>
        public static void InvalidateCache()
        {
            var items = AppCache.CacheMgrs;
            // Clears by key alone, with no tenant or company arguments; nothing happens when
            // CacheMgrs is null.
            items?.Clear(Key);
        }

        /// <summary>
        /// 登录模式
        /// </summary>
        public static int LoginMode
        {
            get
            {
                // In SaaS deployments the login mode comes from LoginInfo instead of this cache;
                // otherwise the stored value is used with 1 as the fallback.
                if (IsSaas)
                    return TelriDor.Web.Core.LoginInfo.LoginMode;

                return GetResult().GetValue("LoginMode", 1);
            }
        }

        /// <summary>
        /// 验证码
        /// </summary>
        public static int IsVerificationCode
        {
            get
            {
                return GetResult().GetValue("VerificationCode", 1);
            }
        }

        /// <summary>
        /// TTY地址
        /// </summary>
        public static string TTYUrl
        {
            get
            {
                return GetResult().GetValue<string>("TTYURL", "");
            }
        }

        /// <summary>
        /// 是否使用外接键盘
        /// </summary>
        public static bool UseWLT
        {
            get
            {
                // Stored as text, and only the exact string "1" reads as true, so values such as
                // "true" read as false.
                return GetResult().GetValue("UseWLT", "0")=="1";
            }
        }

        /// <summary>
        /// Saas类型 0盒子 1私有
        /// </summary>
        public static int SaasType
        {
            get
            {
                // Reads the same "IsSaas" key as IsSaas below: this returns the raw number, while
                // IsSaas reduces it to non-zero or zero.
                return GetResult().GetValue("IsSaas", 0);
            }
        }

        /// <summary>
        /// 是否是Saas部署盒子
        /// </summary>
        public static bool IsSaas
        {
            get
            {
                return GetResult().GetValue<int>("IsSaas", 0) != 0;
            }
        }

        /// <summary>
        /// saas登录的api地址
        /// </summary>
        public static string SaasLoginApi
        {
            get
            {
                var s = "https://saas.example/webapi";
                // Falls back to a built-in address when the key is missing.
                return GetResult().GetValue("SaasLoginApi", s);
            }
        }

        /// <summary>
        /// 云棕桐的地址
        /// </summary>
        public static string YunZTApi
        {
            get
            {
                return GetResult().GetValue("YunZTApi", "https://palm.example");
            }
        }

        /// <summary>
        ///  标准云打印的地址
        /// </summary>
        public static string PrintServer
        {
            get
            {
                return GetResult().GetValue("PrintServer", "");
            }
        }

        /// <summary>
        ///  标准云打印的配置项
        /// </summary>
        public static string PrintAppSecretKey
        {
            get
            {
                return GetResult().GetValue("PrintAppSecretKey", "");
            }
        }

        /// <summary>
        ///  标准云打印的配置项
        /// </summary>
        public static string PrintAppPublicKey
        {
            get
            {
                return GetResult().GetValue("PrintAppPublicKey", "");
            }
        }
    }
}

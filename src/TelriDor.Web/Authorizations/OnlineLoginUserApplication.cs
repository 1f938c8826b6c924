/*
 * Holds the process-wide pool of online logins in two static stores keyed by account_userid. A
 * MemoryCache holds each login row with a sliding expiry, and a dictionary holds the timing
 * records used by the expiry checks. SetCache writes both stores under a lock, and GetData returns
 * a row only when both stores have the key. Entries leave through Remove, RemoveAccount, the sweep
 * in CheckUserAutoExpir_Remove or ClearAllUserUserExpir_LoopTime. CacheUserCount reports the
 * MemoryCache size, which the login check compares with the licensed seat count.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Caching;
using Galbenia.Configuration;
using GartaDor.SDK;
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.Authorizations
{
    /// <summary>
    /// 检验用户是否已经在线使用的缓存服务器实现
    /// </summary>
    internal class OnlineLoginUserApplication
    {

        #region 变量

        /// <summary>
        /// 固定一个唯一的缓存区域
        /// </summary>
        private const string cache_KEY = "OnlineLoginUserValidation";
        /// <summary>
        /// 使用内存作出用户池的缓存对象
        /// </summary>
        private static MemoryCache OnlinUserCache;

        /// <summary>
        /// 用来保存检查时间
        /// </summary>
        private static ConcurrentDictionary<string, OnlineLoginDatetime> CachesItems;

        /// <summary>
        /// 自动过期时间
        /// </summary>
        internal static int autoExpirSeconds;

        /// <summary>
        /// 请求时间,默认10分钟
        /// </summary>
        internal static int requestTime;

        /// <summary>
        /// 多线程锁
        /// </summary>
        private static object objSig;

        #endregion

        #region 属性
        /// <summary>
        /// 日志
        /// </summary>
        private static ILogger Log { get { return IocInstance.Resolve<ILogger>(""); } }

        /// <summary>
        /// 获取当前授权类型
        /// </summary>
        internal static int CheckLicenseType
        {
            get
            {
                // Any exception while reading the dongle info falls back to the
                // Main.UserLogin.CheckType setting, which defaults to 0.
                try
                {
                    //若加密狗模块不存在，则使用配置设定的单机登录模式0
                    return DogSecuritySettings.DogInfo.LicenseType;
                }
                catch
                {
                    return AppSettings.GetInt("Main.UserLogin.CheckType", 0);
                }
            }
        }

        #endregion

        #region 构造
        /// <summary>
        /// Runs once before first use. The defaults are 60 seconds for autoExpirSeconds and 600 for
        /// requestTime, so an entry's total window is 660 seconds unless configured otherwise.
        /// </summary>
        static OnlineLoginUserApplication()
        {
            autoExpirSeconds = AppSettings.GetInt("Main.UserLogin.AutoExpirSeconds", 60);
            requestTime = AppSettings.GetInt("Main.Timer.RequestTime",10*60);
            objSig = new object();
            OnlinUserCache = new MemoryCache(cache_KEY);
            CachesItems = new ConcurrentDictionary<string, OnlineLoginDatetime>();
        }
        #endregion

        #region 获取数据
        /// <summary>
        /// 获取用户数据
        /// </summary>
        /// <param name="key">根据账号+"_"+ID实现</param>
        internal static IHashObject GetData(string key)
        {
            OnlineLoginDatetime onlineDate;
            // The timing record is checked first, so a key that is present in only one of the two
            // stores returns null.
            if (!CachesItems.TryGetValue(key, out onlineDate))
                return null;
            object obj = OnlinUserCache.Get(key);
            if (obj != null)
                return (IHashObject)obj;
            return null;
        }
        #endregion

        #region 缓存数据
        /// <summary>
        /// 缓存用户登录信息
        /// </summary>
        /// <param name="key">根据账号+"_"+ID实现</param>
        /// <param name="row">缓存的数据内容</param>
        internal static void SetCache(string key, IHashObject row)
        {
            // The lock keeps two SetCache calls from interleaving their dictionary update and
            // their remove-then-set on the MemoryCache; readers do not take it.
            lock (objSig)
            {
                //此时间用于缓存对象，检查用户登录时用
                int sumSeconds = OnlineLoginUserApplication.autoExpirSeconds + OnlineLoginUserApplication.requestTime;
                OnlineLoginDatetime onlineDate = new OnlineLoginDatetime();
                onlineDate.AddTime = System.DateTime.Now;
                onlineDate.AutoExpirsTime = onlineDate.AddTime.AddSeconds(sumSeconds);

                TimeSpan occurSpan = TimeSpan.FromSeconds(sumSeconds);
                CacheItemPolicy cacheItemPolicy = new CacheItemPolicy() { SlidingExpiration = occurSpan };
                // Overwrites any earlier record, so AddTime restarts on every refresh.
                CachesItems.AddOrUpdate(key, onlineDate, (k, v) => onlineDate);
                if (OnlinUserCache.Contains(key))
                    OnlinUserCache.Remove(key);
                OnlinUserCache.Set(key, row, cacheItemPolicy);
            }
        }
        #endregion

        #region 实现移除用户
        /// <summary>
        ///  实现移除用户
        /// </summary>
        /// <param name="key"></param>
        internal static void Remove(string key)
        {
            // Errors are logged instead of thrown, so callers such as RemoveAccount keep going.
            try
            {
                OnlineLoginDatetime onlineDate;
                CachesItems.TryRemove(key, out onlineDate);
                // Recreates the cache under the same name if the static reference is null.
                if (OnlinUserCache == null)
                {
                    OnlinUserCache = new MemoryCache(cache_KEY);
                }
                OnlinUserCache.Remove(key);
            }
            catch(Exception e)
            {
                Log.Error("用户池出现了异常：", e);
            }
        }
        #endregion

        #region 移除账套下的所用用户
        /// <summary>
        /// 移除账套下的所用用户
        /// </summary>
        /// <param name="accountName"></param>
        internal static void RemoveAccount(string accountName)
        {
            try
            {
                // The loop works on a snapshot list, so entries can be removed from the dictionary
                // while it runs.
                List<KeyValuePair<string, OnlineLoginDatetime>> list = CachesItems.ToList();
                if (list == null || list.Count <= 0)
                    return;
                for (int i = 0; i < list.Count; i++)
                {
                    var kv = list[i];
                    // Matches the account name followed by the "_" separator, so "acc1" does not
                    // remove keys that belong to "acc10".
                    if (kv.Key.StartsWith(accountName + "_"))
                        Remove(kv.Key);
                }
            }
            catch (Exception e)
            {
                Log.Error("用户池出现了异常：", e);
            }
        }
        #endregion

        #region 获取用户池用户数
        /// <summary>
        /// 获取用户池用户数
        /// </summary>
        /// <returns></returns>
        internal static long CacheUserCount()
        {
            // Counts the MemoryCache entries, not the timing records.
            return OnlinUserCache.GetCount();
        }
        #endregion

        #region 实现用户自动检查[取消自动检查]
        /// <summary>
        /// 实现用户自动检查,移除缓存中过期的用户,只检查过期
        /// </summary>
        public static void CheckUserAutoExpir_Remove()
        {
            try
            {
                List<KeyValuePair<string, OnlineLoginDatetime>> list = CachesItems.ToList();
                if (list == null || list.Count <= 0)
                    return;

                for (int i = 0; i < list.Count; i++)
                {
                    var kv = list[i];
                    string key = kv.Key;
                    OnlineLoginDatetime onlineDate = kv.Value;
                    // Only records whose fixed AutoExpirsTime has passed are removed, even if the
                    // sliding expiry has kept the cached row alive.
                    if (onlineDate.AutoExpirsTime > DateTime.Now)
                        continue;
                    OnlineLoginDatetime datetime;
                    // Removes the key from both stores directly. An exception goes to the outer
                    // catch, which logs it and ends the sweep for the remaining keys.
                    CachesItems.TryRemove(key, out datetime);
                    OnlinUserCache.Remove(key);
                }
            }
            catch (Exception e)
            {
                IocInstance.Log.Error("CheckUserExpir_Remove,自动检查用户会话失效时异常。", e);
            }
        }

        /// <summary>
        /// 检查是否已经过期
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static bool CheckIsExpir(string key)
        {
            OnlineLoginDatetime expirDatetime;
            if (CachesItems.TryGetValue(key, out expirDatetime))
                return expirDatetime.AddTime.AddSeconds(OnlineLoginUserApplication.requestTime + 2) < DateTime.Now;
            return true;
        }

        /// <summary>
        /// 当用户已经登录并且时间未过期,若超过 requestTime+2 秒当作过期并移除
        /// </summary>
        /// <param name="key"></param>
        public static void ClearAllUserUserExpir_LoopTime(string key)
        {
            if (!CachesItems.ContainsKey(key)) return;
            OnlineLoginDatetime expirDatetime;
            if (CachesItems.TryGetValue(key, out expirDatetime))
            {
                // Entries younger than requestTime+2 seconds are kept so that SetCache overwrites
                // them in place; older ones are removed first, and the following SetCache then
                // writes a new entry.
                if (expirDatetime.AddTime.AddSeconds(OnlineLoginUserApplication.requestTime + 2) > DateTime.Now)
                    return;
                OnlineLoginUserApplication.Remove(key);
            }
        }
        #endregion
    }
}

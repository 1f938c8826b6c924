/*
 * Answers whether the current session holds a named power item on a page type, loading each
 * session's power table once through a registered delegate and caching it in a static dictionary.
 * RegisterPowerManager must run first: it supplies PowerKey, which maps a session to the cache
 * key, and LoadPowers, which builds the table of page power names to item names. Page and item
 * names come from PowerAttribute.FullName on the page type and on the enum member, each cached per
 * type or value under its own lock. GetItemKey turns a page name and an item name into an MD5 hex
 * code. ClearPower drops one cached table or all of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.SessionState;
using TelriDor.Web.Core.Operator.Common;
using Galbenia.Web.Script;

namespace TelriDor.Web.Core.Operator.Power
{
    public static class PowerManager
    {
        /// <summary>
        /// Caches the PowerAttribute name per enum value and per page type; each dictionary is
        /// locked on itself.
        /// </summary>
        private static Dictionary<Enum, string> enumDictionary = new Dictionary<Enum, string>();
        private static Dictionary<Type, string> typeDictionary = new Dictionary<Type, string>();

        /// <summary>
        /// Both are null until RegisterPowerManager runs, and HasPower throws until then.
        /// </summary>
        private static LoadPowers loader;
        private static PowerKey powerKey;

        /// <summary>
        /// Guards reads and writes of Powers.
        /// </summary>
        private static object data = new object();

        /// <summary>
        /// Maps session key to page power name to the item names granted on that page.
        /// </summary>
        private static Dictionary<string, Dictionary<string, List<string>>> Powers = new Dictionary<string, Dictionary<string, List<string>>>();

        /// <summary>
        /// 注册权限管理第一个参数获取权限缓存KEY，第二个参数，传入查询权限的委托
        /// </summary>
        /// <param name="powerkey"></param>
        /// <param name="ploader"></param>
        public static void RegisterPowerManager(PowerKey powerkey, LoadPowers ploader)
        {
            powerKey = powerkey;
            loader = ploader;
        }

        /// <summary>
        /// 清除权限缓存
        /// </summary>
        /// <param name="key"></param>
        public static void ClearPower(string key = null)
        {
            // With no key every session's table is dropped, so each session reloads on its next
            // check.
            if (key == null)
            {
                Powers.Clear();
                return;
            }
            Powers.Remove(key);
        }

        /// <summary>
        /// 检测是否拥有某权限
        /// </summary>
        /// <param name="e"></param>
        /// <param name="t"></param>
        /// <param name="session"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static bool HasPower(Enum e, Type t, HttpSessionState session, DbHelper db)
        {
            // The enum value is turned into its PowerAttribute name first, so an enum member
            // without the attribute throws.
            return HasPower(GetEnumPowrName(e), t, session, db);
        }

        /// <summary>
        /// 检测是否拥有某权限
        /// </summary>
        /// <param name="actionName"></param>
        /// <param name="t"></param>
        /// <param name="session"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public static bool HasPower(string actionName, Type t, HttpSessionState session, DbHelper db)
        {
            if (loader == null || powerKey == null)
            {
                throw new Exception("请调用PowerManager的RegisterPowerManager方法注册权限加载");
            }
            // The page type must carry exactly one PowerAttribute, or the name lookup throws.
            return Power(t, session, db, GetPageTypePowerName(t), actionName);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="t"></param>
        /// <param name="session"></param>
        /// <param name="db"></param>
        /// <param name="page"></param>
        /// <param name="poweritem"></param>
        /// <returns></returns>
        private static bool Power(Type t, HttpSessionState session, DbHelper db, string page, string poweritem)
        {
            // A cached table is searched directly; otherwise the table is looked up again or
            // loaded under the lock. The result is true only when the page entry exists and lists
            // the item.
            Dictionary<string, List<string>> userPowers;
            List<string> pageItem = null;
            // The first read also takes the lock, as the plain Dictionary may be added to by
            // another thread.
            bool cached;
            lock (data)
            {
                cached = Powers.TryGetValue(powerKey(session), out userPowers);
            }
            if (cached)
            {

                // The cached table is searched outside the lock.
                if (userPowers.TryGetValue(page, out pageItem))
                {
                    if (pageItem.Contains(poweritem))
                    {
                        return true;
                    }
                }
            }
            else
            {
                userPowers = new Dictionary<string, List<string>>();
                lock (data)
                {
                    // The check is repeated under the lock because another thread may have loaded
                    // the table since the first read.
                    if (Powers.TryGetValue(powerKey(session), out userPowers))
                    {
                        if (userPowers.TryGetValue(page, out pageItem))
                        {
                            if (pageItem.Contains(poweritem))
                            {
                                return true;
                            }
                        }
                    }
                    else
                    {
                        // The loader runs while the lock is held, so other sessions wait for it; a
                        // null result would throw on the lookup below.
                        userPowers = loader(session, db);
                        Powers.Add(powerKey(session), userPowers);

                        if (userPowers.TryGetValue(page, out pageItem))
                        {
                            return pageItem.Contains(poweritem);
                        }
                    }
                }
            }

            // Reached when the page has no entry or the item is not listed on it.
            return false;
        }

        /// <summary>
        /// 获取页面权限编码
        /// </summary>
        /// <param name="e"></param>
        /// <param name="t"></param>
        /// <returns></returns>
        internal static string GetItemKey(Enum e, Type t)
        {
            // The key combines the page type's power name with the enum's power name.
            return GetItemKey(GetPageTypePowerName(t), GetEnumPowrName(e));
        }

        /// <summary>
        /// 取页面权限编码
        /// </summary>
        /// <param name="actionName"></param>
        /// <param name="t"></param>
        /// <returns></returns>
        internal static string GetItemKey(string actionName, Type t)
        {
            return GetItemKey(GetPageTypePowerName(t), actionName);
        }

        /// <summary>
        /// 取页面权限编码
        /// </summary>
        /// <param name="actionName"></param>
        /// <param name="itemName"></param>
        /// <returns></returns>
        internal static string GetItemKey(string actionName, string itemName)
        {
            // For example, "Order" and "Edit" are hashed as "Order_Edit" into 32 hex characters.
            return MD5Helper.ConvertToMd5(string.Format("{0}_{1}", actionName, itemName));
        }

        /// <summary>
        /// 取权限名称值
        /// </summary>
        /// <param name="enumItem"></param>
        /// <returns></returns>
        internal static string GetEnumPowrName(Enum enumItem)
        {
            string powerName;
            // Enum values are compared by type and value, so equal members of different enum types
            // get separate entries.
            lock (enumDictionary)
            {
                if (enumDictionary.TryGetValue(enumItem, out powerName))
                {
                    return powerName;
                }
            }

            // The enum member needs a PowerAttribute or this throws; names are cached under a
            // lock.
            PowerAttribute[] powers = (PowerAttribute[])enumItem.GetType().GetField(enumItem.ToString()).GetCustomAttributes(typeof(PowerAttribute), true);
            // An enum value that is not a named member makes GetField return null, which throws
            // before this check is reached.
            if (powers == null || powers.Length == 0)
            {
                throw new Exception(string.Format("请设置枚举类型{0}的PowerAttribute", enumItem));
            }
            powerName = powers[0].FullName;
            lock (enumDictionary)
            {
                // The indexer is used instead of Add, so two threads storing the same name do not
                // throw.
                enumDictionary[enumItem] = powerName;
            }
            return powerName;
        }

        /// <summary>
        /// 取页面类型对应的权限名称值
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        internal static string GetPageTypePowerName(Type type)
        {
            string key;
            lock (typeDictionary)
            {
                if (typeDictionary.TryGetValue(type, out key))
                {
                    return key;
                }
            }
            PowerAttribute[] powerArr = (PowerAttribute[])type.GetCustomAttributes(typeof(PowerAttribute), true);
            // No PowerAttribute on the page type, including inherited ones, throws here.
            if (powerArr.Length != 1)
            {
                throw new Exception(string.Format("权限设置异常，{0}未设置权限属性", type.FullName));
            }

            key = powerArr[0].FullName;
            lock (typeDictionary)
            {
                typeDictionary[type] = key;
            }
            return key;
        }

    }
}

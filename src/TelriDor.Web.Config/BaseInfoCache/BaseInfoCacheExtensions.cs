/*
 * Wires the base info cache into the container. Two handlers are registered under names built by
 * the shared naming rule, then the factory that later finds handlers by those same names. A
 * case-insensitive dictionary key lookup helper also lives here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Dependency;

namespace TelriDor.Web.Config.BaseInfoCache
{
    public static class BaseInfoCacheExtensions
    {
        /// <summary>
        /// 使用缓存
        /// </summary>
        /// <returns></returns>
        public static IIocManager UseBaseInfoCache(this IIocManager ioc)
        {
            //1.注册品种
            ioc.Register<IBaseCacheHandler, Ptype.PtypeBaseCacheHandler>(BaseInfoCacheCollection.CreateCacheTypeName(BaseInfoCacheCollection.PtypeConfig.Name));
            //2.注册通用字典
            ioc.Register<IBaseCacheHandler, Btype.BtypeBaseCacheHandler>(BaseInfoCacheCollection.CreateCacheTypeName(BaseInfoCacheCollection.BtypeConfig.Name));
            ioc.Register<IBaseInfoCacheFactory, BaseInfoCacheFactory>();
            return ioc;
        }


        /// <summary>
        /// 包含key但又忽略大小写
        /// </summary>
        /// <typeparam name="TV"></typeparam>
        /// <param name="obj"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static bool ContainsKeyIgnoreCase<TV>(this IDictionary<string, TV> obj, string key, out string newKey)
        {
            // newKey starts as the given key, so a false result hands the caller's own input back.
            newKey = key;

            if (obj == null)
            {
                return false;
            }

            if (obj == null || string.IsNullOrEmpty(key))
            {
                return false;
            }

            // Scans the keys one by one with ordinal case-insensitive comparison and reports the
            // stored casing. For example, a stored key "PID" asked for as "pid" gives true with
            // newKey "PID".
            var keyName = obj.Keys.FirstOrDefault(k => string.Equals(k, key, StringComparison.OrdinalIgnoreCase));
            if (keyName != null)
            {
                newKey = keyName;
                return true;
            }
            return false;
        }


    }
}

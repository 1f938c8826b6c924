/*
 * Keeps per-element values in a named cache got from the service locator. Keys join the
 * GetFxMasterDBName value, the session EID and the element ID, so entries stay apart across
 * databases and users. One lazily created instance is shared. Each write replaces the entry and
 * gives it a one-hour expiry. When no cache manager resolves, writes and clears do nothing and
 * reads return the type's default.
 */
using Galbenia.Configuration;
using Galbenia.Web.Caches;
using System;
using System.Collections.Generic;
using System.Text;
using TelriDor.DbConnection;
using static Galbenia.Web.App;

namespace TelriDor.Web.CommonModules.Import.Common
{
    public class ExcelImportManger
    {
        private ICache _cache;
        readonly string _cacheName = "excel_import_tool";
        private ExcelImportManger()
        {
            // The null-conditional leaves _cache null when no ICacheManager is found, which is why
            // every public method checks it first.
            _cache = GetServiceDefault<ICacheManager>()?.GetCache(_cacheName);
        }

        private static ExcelImportManger instance = null;

        public static ExcelImportManger Instance
        {
            get
            {
                if(instance == null)
                {
                    instance = new ExcelImportManger();
                }
                return instance;
            }
        }

        string getCacheKey(string elementID)
        {
           // Example: a GetFxMasterDBName value X, EID 5 and element btn1 give the key "X_5_btn1".
           return $"{ConnectionUtils.GetFxMasterDBName}_{SessionManager.EID}_{elementID}";
        }

        /// <summary>
        /// 清除缓存
        /// </summary>
        /// <param name="elementID">功能ID</param>
        public void ClearCache(string elementID)
        {
            if (_cache == null)
                return;
            var cacheKey = getCacheKey(elementID);
            _cache.Remove(cacheKey);
        }
        /// <summary>
        /// 设置缓存内容
        /// </summary>
        /// <param name="elementID">按钮ID</param>
        public void setCacheValue(string elementID, object value)
        {
            if (_cache == null)
                return;
            var cacheKey = getCacheKey(elementID);
            _cache.Remove(cacheKey);
            _cache.Set(cacheKey, value,TimeSpan.FromHours(1));
        }
        /// <summary>
        /// 获取缓存内容
        /// </summary>
        public T getCacheValue<T>(string elementID)
        {
            if (_cache == null)
                return default(T);
            var cacheKey = getCacheKey(elementID);
            var value = _cache.GetOrDefault(cacheKey);
            if(value == null)
            {
                return default(T);
            }
            // A stored value of another type makes this cast throw InvalidCastException; a missing
            // or expired entry has already returned default above.
            return (T)value;
        }
        static string sessionDBNameKey = AppSettings.GetString("TelriDor.Session.DBName", "dbname");
    }
}

/*
 * Answers whether multi-stock handling is on for a bill type, using a per-tenant hash held in the
 * application cache. Setting looks the hash up for the current session's tenant and returns a new
 * empty hash when nothing is cached, so every lookup then gets its default. InvalidateCache
 * removes the entry for the session's tenant or for a given tenant and company, so the next read
 * fetches it again.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Galbenia.Web.Script;
using TelriDor.Web.Caches;
using TelriDor.Web.Models;
using TelriDor;
namespace TelriDor.Web.Config
{
    public static class MulStockSetting
    {
        public static string Key { get { return ClientCacheKeyItems.MulStock.ToString(); } }

        static MulStockSetting()
        {

        }

        public static IHashObject Setting
        {
            get
            {
                var data = AppCache.Get(Key, new TelriDor.Runtime.Session.UserContext().ToSessionTenant());
                if (data == null)
                {
                    data = new CacheDataResult();
                    data.Data = new HashObject();
                    data.Version = DateTime.Now;
                }
                return data.Data as IHashObject;
            }
        }

        /// <summary> 变更服务器配置信息后需更新缓存数据 </summary>
        public static void InvalidateCache()
        {
            AppCache.CacheMgrs?.Remove(Key, 0, SessionManager.AccountId(), SessionManager.CompanyID);
        }

        public static void InvalidateCache(int tenantId,long companyID)
        {
            AppCache.CacheMgrs?.Remove(Key, 0, tenantId, companyID);
        }
        public static bool GetIsMulStock(BillType billtype)
        {
            // The bill type's integer value, as a string, is the key: a value of 11 reads key
            // "11", and a missing key gives false.
            int configKey = (int)billtype;
            var value = Setting.GetValue<bool>(configKey.ToString(), false);
            return value;
        }
    }

}

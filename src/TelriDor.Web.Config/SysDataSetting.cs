/*
 * Exposes system-wide values such as the edition, product classification, database identifier and
 * integration-login options from a per-tenant hash in the application cache. Setting returns the
 * cached hash for the session tenant, or a new empty hash when nothing is cached, and each
 * property reads one lower-case key from it. The InvalidateCache overloads and Clear remove cached
 * entries so that later reads fetch fresh data. The database-name overload finds every account on
 * that database in the master account list and removes each one's entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Galbenia.Web.Script;
using TelriDor.Web.Caches;
using TelriDor;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using JalviTec.ORM;
namespace TelriDor.Web.Config
{
    public static class SysDataSetting
    {
        public static string Key { get { return ClientCacheKeyItems.SysData.ToString(); } }

        static SysDataSetting()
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
        public static void InvalidateCache(int tenantId, long companyID)
        {
            AppCache.CacheMgrs?.Remove(Key, 0, tenantId, companyID);
        }
        /// <summary>
        /// Calls Clear for the key on the cache managers, rather than removing a single tenant and
        /// company entry.
        /// </summary>
        public static void Clear()
        {
            AppCache.CacheMgrs?.Clear(Key);
        }
        /// <summary>
        /// Saas状态修改（特殊处理）
        /// </summary>
        public static void InvalidateCache(string dbName)
        {
            IHashObjectList result = new HashObjectList();
            // Queries the master database with a parameterised name. Several accounts may come
            // back for one database name, and each one's entry is removed in the loop below.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").CreateFxMaster())
            {
                string strSql = "SELECT id,companyID FROM dbo.FMD_AccountList where DBName=@dbname";
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@dbname", dbName);
                result = dbContext.Select(strSql, parameters);
            }
            // When no account matches, there is no tenant and company to remove, so the method
            // returns.
            if (result == null || result.Count <= 0)
            {
                return;
            }
            foreach (var hash in result)
            {
                var tenantId = hash.GetValue<int>("id");
                var companyId = hash.GetValue<Int64>("companyid");
                AppCache.CacheMgrs?.Remove(Key, 0, tenantId, companyId);
            }
        }

        #region 所有设置项

        /// <summary>
        /// 版本类型 旗舰版：F 标准版：S
        /// </summary>
        public static string Version
        {
            get
            {
                // The properties here pass no default value, so a missing key yields whatever
                // GetValue returns by default.
                return Setting.GetValue<string>("version".ToLower());
            }
        }

        /// <summary>
        /// 产品分类类型 3:天通ERP-S3 1:天通ERP-S1  2:天通ERP-S2
        /// </summary>
        public static string ProdcutClassify
        {
            get
            {
                return Setting.GetValue<string>("prodcutclassify".ToLower());
            }
        }
        /// <summary>
        /// 账套唯一标识  
        /// </summary>
        public static string dbGuid
        {
            get
            {
                return Setting.GetValue<string>("dbguid".ToLower());
            }
        }

        public static bool IfValidateAccount
        {
            get
            {
                return Setting.GetValue<bool>("ifvalidateaccount".ToLower());
            }
            // The setter only assigns the key on the hash that Setting returns; nothing here
            // writes to the cache or the database.
            set
            {
                Setting["ifvalidateaccount".ToLower()] = value;
            }
        }

        public static bool MenuConfig
        {
            get
            {
                return Setting.GetValue<bool>("menuconfig".ToLower());
            }
        }

        /// <summary>
        /// 集成登录Key
        /// </summary>
        public static string IntegrationKey
        {
            get
            {
                return Setting.GetValue<string>("integrationkey");
            }
        }

        /// <summary>
        /// 集成登录时自动添加职员
        /// </summary>
        public static bool IsAutoAdd
        {
            get
            {
                return Setting.GetValue<bool>("isautoadd");
            }
        }
        #endregion
        public static bool IsShowT6Cscj
        {
            get
            {
                return Setting.GetValue<bool>("isshowt6cscj");
            }
        }
    }
}

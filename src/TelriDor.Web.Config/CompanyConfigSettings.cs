/*
 * Reads company-wide settings from an application cache scoped to the session's company, and can
 * drop that cache entry. GetResult supplies the cached map, falling back to an empty one when
 * nothing is cached, and each setting reads one field from it with a default.
 */
using Galbenia.Web.Script;
using TelriDor.Runtime.Session;
using TelriDor.Web.Caches;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Web;

namespace TelriDor.Web.Config
{
    public static class CompanyConfigSettings
    {
        private static ICacheDefineManager defineManager;

        public static string Key
        {
            get { return ClientCacheKeyItems.CompanyConfig.ToString(); }
        }

        static CompanyConfigSettings()
        {
            defineManager = IocInstance.Resolve<ICacheDefineManager>(String.Empty);
        }

        static IHashObject GetResult()
        {
            var result = AppCache.Get(Key, new UserContext().ToSessionCompany());

            if (result == null)
            {
                result = new CacheDataResult
                {
                    Data = new HashObject(),
                    Version = DateTime.Now
                };
            }
            return (result as CacheDataResult<object>).Data as IHashObject;
        }

        public static void InvalidateCache()
        {
            // Removes the CompanyConfig entry for the session's company; later reads go through
            // GetResult again.
            defineManager.Remove(Key, 0, 0, SessionManager.CompanyID);
        }

        /// <summary>
        /// 创建单据时是否启用往来户资料
        /// </summary>
        public static bool UseWLT
        {
            get
            {
                // A missing UseWLT field defaults to "1", so the setting is on unless a stored
                // value other than "1" exists.
                return GetResult().GetValue<string>("UseWLT", "1") == "1";
            }
        }
    }
}

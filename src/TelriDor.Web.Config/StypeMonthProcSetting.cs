/*
 * Gives per-branch month-end processing values from a cached per-tenant hash, in which each sid
 * maps to a nested hash holding fperiod, fbegin and startdate. A missing branch or key falls back
 * to a default, and the parameterless properties use the current user's SID. InvalidateCache drops
 * the cached entry so the next read refreshes it.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Galbenia.Web.Script;
using TelriDor.Web.Caches;
using TelriDor;
namespace TelriDor.Web.Config
{
    public static class StypeMonthProcSetting
    {
        public static string Key { get { return ClientCacheKeyItems.StypeMonthProc.ToString(); } } 

        static StypeMonthProcSetting()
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
        public static int StypeCurrentPeriod(int sid)
        {
            // For sid 7 this reads Setting["7"]["fperiod"]. If either level is missing, the user's
            // configured period is returned.
            return Setting.GetValue<IHashObject>(sid.ToString(),new HashObject()).GetValue<int>("fperiod", UserConfigSetting.Period);
        }

        public static string StypeCurrentPeriodBeginDate(int sid)
        {
            // Falls back to today's date, and the result goes through FormatDateCN_DefaultEmpty,
            // which StypeSysStartDate does not do.
            return Setting.GetValue<IHashObject>(sid.ToString(), new HashObject()).GetValue<string>("fbegin", DateTime.Today.FormatCN()).FormatDateCN_DefaultEmpty();
        }
        public static string StypeSysStartDate(int sid)
        {
            return Setting.GetValue<IHashObject>(sid.ToString(), new HashObject()).GetValue<string>("startdate", DateTime.Now.FormatCN());
        }

        public static string MonthProcDate { get { return StypeCurrentPeriodBeginDate(UserInfoSetting.SID); } }
        public static string SysStartDate { get { return StypeSysStartDate(UserInfoSetting.SID); } }
        public static int DefaultStypeCurrentPeriod { get { return StypeCurrentPeriod(UserInfoSetting.SID); } }

        public static void InvalidateCache(int tenantId,long companyID)
        {
            AppCache.CacheMgrs?.Remove(Key, 0, tenantId, companyID);
        }
        public static void InvalidateCache()
        {

            AppCache.CacheMgrs?.Remove(Key, 0, SessionManager.AccountId(), SessionManager.CompanyID);
        }

    }
}

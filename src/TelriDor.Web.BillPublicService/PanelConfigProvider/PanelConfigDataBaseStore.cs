/*
 * Stores each user's panel field layout in the database as two lists, visible "design" fields and
 * "popup" fields, behind a one-hour cache. Cache keys join the session database name, the session
 * user id and the element id. LoadData checks the cache, then queries through
 * PanelConfigDataBaseStore_Domain and caches what it builds. An empty HashObject is cached when
 * there are no rows, so repeated misses skip the database. SaveData rebuilds the rows from the DTO
 * and replaces the stored set, or clears it when the DTO is null. Both read the user from the HTTP
 * session and do nothing without a positive user id. The cache entry is removed only after a
 * successful write.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Galbenia;
using Galbenia.Configuration;
using Galbenia.Web.Ajax;
using Galbenia.Web.Caches;
using Galbenia.Web.Caches.Configuration;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Config;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.BillPublicService.PanelConfigProvider
{
    /// <summary>
    /// 基于面板的数据库个性化设置查询方式
    /// </summary>
    public class PanelConfigDataBaseStore : IPanelConfigStoreProvider
    {
        internal const string PanelCustomConfigStoreCacheName = "Panel_ConfigDataCache";
        /// <summary>
        /// The session key name is read from app settings once for the type, defaulting to
        /// "dbname".
        /// </summary>
        readonly static string sessionDBNameKey = AppSettings.GetString("TelriDor.Session.DBName", "dbname");
        Galbenia.Web.Caches.ICache cache;
        public PanelConfigDataBaseStore()
        {
            Init();
        }

        void Init()
        {
            // The cache can be null when no ICacheManager is registered. Every cache helper then
            // does nothing, and each load goes to the database.
            cache = Galbenia.Web.App.GetServiceDefault<ICacheManager>()?.GetCache(PanelCustomConfigStoreCacheName, "", default(ICacheConfigurator));
        }
        private string getCacheKey(string elementID)
        {
            // The database name keeps users with the same id in different databases apart. Without
            // a session, both the name and the id parts are empty or 0.
            string key = $"{getDBname}_{getSessionUserID}_{elementID}";
            return key;
        }

        private void ClearCache(string elementID)
        {
            if (cache == null) return;
            string key = getCacheKey(elementID);
            cache.Remove(key);
        }

        private void setCacheValue(string elementID, HashObject value)
        {
            if (cache == null) return;
            string key = getCacheKey(elementID);
            // The existing entry is removed before the new one is set.
            cache.Remove(key);
            cache.Set(key, value, TimeSpan.FromHours(1));
        }

        private HashObject getCacheValue(string elementID)
        {
            if (cache == null) return null;
            string key = getCacheKey(elementID);
            var result = cache.GetOrDefault(key);
            if (result == null)
            {
                return null;
            }
            // The cast expects a HashObject; in this class only setCacheValue writes these keys.
            return (HashObject)result;
        }

        HashObject IPanelConfigStoreProvider.LoadData(string elementId)
        {
            // Without a session user, nothing is read from the cache or the database.
            if (getSessionUserID <= 0) return null;
            
            var val= getCacheValue(elementId);
            if (val != null)
            {
                // A cached empty HashObject marks "no configuration" and is reported as null.
                if (val.Count <= 0) return null;
                return val;
            }

            List<Bill_PanelConfig_Entity> data = new List<Bill_PanelConfig_Entity>();
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var panelConfigService = new PanelConfigDataBaseStore_Domain(db);
                var result = panelConfigService.Get(elementId, getSessionUserID);
                // A failed query returns null and caches nothing, so the next call tries again.
                if (result.Code != "SUCCESS")
                {
                    return null;
                }
                data = result.ResultData ?? new List<Bill_PanelConfig_Entity>();
            }
            if (data == null || data.Count <= 0)
            {
                // No rows is cached as the empty marker for one hour, or until a save or clear
                // removes it.
                setCacheValue(elementId,new HashObject());
                return null;
            }
            List<string> listdesign = new List<string>();
            List<string> listpupup = new List<string>();
            foreach (var item in data)
            {
                // IsVisible 1 goes to design, and any other value goes to popup. Rows arrive
                // sorted by showorder, and each list is numbered from 0 when saved. The two lists
                // therefore interleave in the result, but each keeps its own order.
                if (item.IsVisible == 1)
                { listdesign.Add(item.DataField); }
                else
                { listpupup.Add(item.DataField); }
            }
            var json = new HashObject();
            json.Add("design", listdesign);
            json.Add("popup", listpupup);

            setCacheValue(elementId, json);
            return json;
        }
    
        string getDBname
        {
            get
            {
                try
                {
                    // Returns an empty string when there is no HTTP context, session or stored
                    // value. Any exception is logged and also gives an empty string.
                    if (System.Web.HttpContext.Current == null || System.Web.HttpContext.Current.Session == null)
                        return string.Empty;

                    if (System.Web.HttpContext.Current.Session[sessionDBNameKey] == null)
                        return string.Empty;

                    return System.Web.HttpContext.Current.Session[sessionDBNameKey].ToString();
                }
                catch (Exception ex)
                {
                    IocInstance.Log.Error("SessionManager.DataBase", ex);
                }

                return string.Empty;
            }
        }

        int getSessionUserID
        {
            get
            {
                if (System.Web.HttpContext.Current == null
                    || System.Web.HttpContext.Current.Session == null)
                    return 0;

                // Returns 0 when the value is missing or does not parse as an integer.
                if (System.Web.HttpContext.Current.Session[AppConfig.Current.SessionUserIDKey] == null)
                    return 0;
                int userId = 0;
                if (int.TryParse(System.Web.HttpContext.Current.Session[AppConfig.Current.SessionUserIDKey].ToString(), out userId))
                {
                    return userId;
                }
                return 0;
            }
        }
        void ClearData(string elementId)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var panelConfigService = new PanelConfigDataBaseStore_Domain(db);
                // The cache entry is removed only if the delete reports SUCCESS.
                var result = panelConfigService.Clear(elementId, getSessionUserID);
                if (result.Code == "SUCCESS")
                {
                    this.ClearCache(elementId);
                }
            }
        }
        void IPanelConfigStoreProvider.SaveData(string elementId, PanelConfigStoreDto data)
        {
            if (getSessionUserID <= 0) return;
            // A null DTO means "reset": every stored row for this element and user is deleted.
            if (data == null) {
                ClearData(elementId);
                return;
            }
            List<Bill_PanelConfig_Entity> listdata = new List<Bill_PanelConfig_Entity>();
            var designlist = data.Design ?? new List<string>();
            var popuplist = data.Popup ?? new List<string>();
            // newuser records the fields already taken across both lists. A field named in both
            // design and popup is kept only in design, where it is seen first.
            var newuser = new List<string>();
            int index1 = 0;
            foreach (var item in designlist)
            {
                // Blank or whitespace-only field names are skipped.
                if (item.IsNullOrWhiteSpace()) continue;
                if (!newuser.AddIfNotContains(item)) continue;
                Bill_PanelConfig_Entity pc = new Bill_PanelConfig_Entity();
                pc.EID = getSessionUserID;
                pc.DataField = item;
                pc.DisplayName = "";
                pc.IsVisible = 1;
                pc.KeyID = elementId;
                // ShowOrder counts only kept entries: design ["a", " ", "a", "b"] gives a = 0 and
                // b = 1.
                pc.ShowOrder = index1;
                pc.CreateDate = DateTime.Now;
                index1++;
                listdata.Add(pc);
            }
            int index2 = 0;
            foreach (var item in popuplist)
            {
                if (item.IsNullOrWhiteSpace()) continue;
                if (!newuser.AddIfNotContains(item)) continue;
                Bill_PanelConfig_Entity pc = new Bill_PanelConfig_Entity();
                pc.EID = getSessionUserID;
                pc.DataField = item;
                pc.DisplayName = "";
                pc.IsVisible = 0;
                pc.KeyID = elementId;
                // Popup numbering starts again at 0, independent of design.
                pc.ShowOrder = index2;
                pc.CreateDate = DateTime.Now;
                index2++;
                listdata.Add(pc);
            }
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var panelConfigService = new PanelConfigDataBaseStore_Domain(db);
                // If both lists end up empty, Save returns an error without deleting anything. The
                // old rows and the cache entry then stay as they were.
                var result = panelConfigService.Save( listdata);
                if (result.Code == "SUCCESS")
                {
                    this.ClearCache(elementId);
                }
            }

        }
    }
}

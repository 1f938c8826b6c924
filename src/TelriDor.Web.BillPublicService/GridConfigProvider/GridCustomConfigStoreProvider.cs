/*
 * Loads and saves one signed-in user's per-grid display settings (column order, visibility, width,
 * caption, alignment, format, page size, frozen column count) as rows of Bill_GridConfig_Entity
 * through GridCustomConfigStoreProvider_Domain. LoadData reads the cache first; on a miss it
 * queries the database, folds the rows into a GridConfigData and caches the result for an hour.
 * SaveData fetches the user's current rows and merges the incoming settings into that list with a
 * fixed chain of helpers. It then saves the whole list and drops the cache entry, so the next load
 * rebuilds it. Cache keys combine the session database name, the session user ID and the grid ID.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Web;
using Galbenia;
using Galbenia.Web.Script.UI;
using Galbenia.Web.Script;
using Galbenia.Web.Caches;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Config;

namespace TelriDor.Web.BillPublicService.GridConfigProvider
{
    public class GridCustomConfigStoreProvider : IGridConfigStoreProvider
    {
        /// <summary>
        /// Session key under which getDBname finds the database name; read once when the type
        /// initializes, from app settings with a fallback.
        /// </summary>
        private static readonly string sessionDBNameKey = Galbenia.Configuration.AppSettings.GetString("TelriDor.Session.DBName", "dbname");

        /// <summary>
        /// Name of the cache region requested from the cache manager; internal so other code in the
        /// assembly can refer to the same region.
        /// </summary>
        internal const string GridCustomConfigStoreCacheName = "grid_ConfigDataCache";
        private ICache cache;

        public GridCustomConfigStoreProvider()
        {
            Init();
        }
        private void Init()
        {
            // If no ICacheManager service is resolved, cache stays null and every cache helper
            // below does nothing, so each LoadData goes to the database.
            cache = Galbenia.Web.App.GetServiceDefault<ICacheManager>()?.GetCache(GridCustomConfigStoreCacheName);
        }

        /// <summary>
        /// Explicit interface implementation: LoadData and SaveData are reachable only through an
        /// IGridConfigStoreProvider reference.
        /// </summary>
        GridConfigData IGridConfigStoreProvider.LoadData(string gridId)
        {
            // With no usable session user (ID 0 or below) nothing is read or cached and the caller
            // gets null.
            if (getSessionUserID <= 0) return null;
            var configData = getCacheValue(gridId);
            if (configData != null)
            {
                // A cached empty config means an earlier load found nothing, so null is returned
                // for up to an hour without querying the database again.
                if (configData.Count > 0)
                {
                    return configData;
                }
                else
                {
                    return null;
                }
            }
            configData = new GridConfigData();
            List<string> displayOrderList = new List<string>();
            HashObject visibleList = new HashObject();
            HashObject widthList = new HashObject();
            HashObject captionList = new HashObject();
            HashObject alignList = new HashObject();
            HashObject formatList = new HashObject();
            int pageSize = 0;
            int frozenCount = 0;

            List<Bill_GridConfig_Entity> billGridConfig = new List<Bill_GridConfig_Entity>();

            // A non-SUCCESS result code leaves billGridConfig empty; that still flows on and is
            // cached as an empty config.
            using (var dbConn = createDbConn())
            {
                var proxy = new GridCustomConfigStoreProvider_Domain(dbConn);
                var output = proxy.Get(gridId, getSessionUserID);

                if (output.Code == "SUCCESS")
                {
                    billGridConfig = output.ResultData ?? new List<Bill_GridConfig_Entity>();
                }
            }

            foreach (var item in billGridConfig)
            {
                // The row whose DataField equals the grid ID is the grid-level row carrying page
                // size and frozen count, not a column, so it is kept out of the column maps.
                if (item.DataField == gridId)
                {
                    pageSize = item.PageSize;
                    frozenCount = item.FrozenCount;
                    continue;
                }
                // Rows with ShowOrder -1 carry no position. Fields are appended in the order the
                // rows come back, and no sort by ShowOrder happens here.
                if (item.ShowOrder >= 0)
                {
                    displayOrderList.Add(item.DataField);
                }
                // IsVisible -1 means "not set"; 1 maps to true and any other value from 0 up maps
                // to false.
                if (item.IsVisible > -1)
                {
                    visibleList[item.DataField] = item.IsVisible == 1;
                }
                if (item.Width > 0)
                {
                    widthList[item.DataField] = item.Width;
                }
                if (!string.IsNullOrWhiteSpace(item.DisplayName))
                {
                    captionList[item.DataField] = item.DisplayName;
                }
                if (!string.IsNullOrWhiteSpace(item.Align))
                {
                    alignList[item.DataField] = item.Align;
                }
                if (!string.IsNullOrWhiteSpace(item.Format))
                {
                    formatList[item.DataField] = item.Format;
                }
            }

            // Each key is written only when it has content. A grid with no rows yields an empty
            // configData, and a saved width of 0 or a blank caption reads back as absent. Other
            // stored fields such as DataType or ColumnTypeName are not returned.
            if (displayOrderList.Count > 0) configData["ColumnsDisplayOrder"] = displayOrderList;
            if (visibleList.Count > 0) configData["ColumnsVisible"] = visibleList;
            if (widthList.Count > 0) configData["ColumnsWidth"] = widthList;
            if (captionList.Count > 0) configData["ColumnsCaption"] = captionList;
            if (alignList.Count > 0) configData["ColumnsAlign"] = alignList;
            if (formatList.Count > 0) configData["ColumnsFormat"] = formatList;
            if (pageSize > 0) configData["PageSize"] = pageSize;
            if (frozenCount > 0) configData["FrozenColumnCount"] = frozenCount;
            
            //settingcache value
            setCacheValue(gridId, configData);

            return configData;
        }

        private string getCacheKey(string elementID)
        {
            // Example: database name "A", user 42 and grid "g1" give "A_42_g1". An empty database
            // name gives "_42_g1".
            string key = string.Format("{0}_{1}_{2}", getDBname, getSessionUserID, elementID);
            return key;
        }
        /// <summary>
        /// Used after a successful save or clear so the next LoadData rebuilds from the database.
        /// </summary>
        private void ClearCache(string elementID)
        {
            if (cache == null) return;
            var key = getCacheKey(elementID);
            cache.Remove(key);
        }
        private void setCacheValue(string elementID, HashObject value)
        {
            if (cache == null) return;
            var key = getCacheKey(elementID);
            cache.Remove(key);
            // Any old entry is removed before the new value is set with a one-hour lifetime.
            cache.Set(key, value, TimeSpan.FromHours(1));
        }
        private GridConfigData getCacheValue(string elementID)
        {
            if (cache == null) return null;
            var key = getCacheKey(elementID);
            // The cast below assumes only GridConfigData values are stored under these keys. Any
            // other type throws InvalidCastException.
            var value = cache.GetOrDefault(key);
            if (value != null)
            {
                return (GridConfigData)value;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Deletes the user's stored rows for the grid. The cache entry is dropped only when the
        /// domain reports SUCCESS, so a failed delete leaves cached data in place.
        /// </summary>
        private void ClearData(string elementId)
        {
            using (var dbConn = createDbConn())
            {
                var proxy = new GridCustomConfigStoreProvider_Domain(dbConn);
                var output = proxy.Clear(elementId, getSessionUserID);

                if (output.Code == "SUCCESS")
                {
                    ClearCache(elementId);
                }
            }
        }
        private IDbContext createDbConn()
        {
            // During a login operation the context comes from CreateFxMaster instead of the
            // default Create.
            bool isLoginOp = SessionManager.IsLoginOp;

            if (isLoginOp)
            {
                return IocInstance.Resolve<IDbContextFactory>().CreateFxMaster();
            }
            else
                return IocInstance.Resolve<IDbContextFactory>().Create();
        }

        void IGridConfigStoreProvider.SaveData(string gridId, GridConfigData data)
        {
            // Saving without a session user is silently ignored.
            if (getSessionUserID <= 0) return;
            // A null payload is the request to reset the grid: stored rows are cleared rather than
            // merged.
            if (data == null)
            {
                ClearData(gridId);
                return;
            }

            List<Bill_GridConfig_Entity> billGridConfig = new List<Bill_GridConfig_Entity>();

            using (var dbConn = createDbConn())
            {
                var proxy = new GridCustomConfigStoreProvider_Domain(dbConn);
                // The existing rows are loaded first so the helpers update them in place. A failed
                // read starts from an empty list, and the save then sends only new rows.
                var output = proxy.Get(gridId, getSessionUserID);

                if (output.Code == "SUCCESS")
                {
                    billGridConfig = output.ResultData ?? new List<Bill_GridConfig_Entity>();
                }
            }

            // Order matters. getPageSize adds or updates the grid-level row, and getDisplayOrder
            // runs before the per-property helpers so rows it creates carry their ShowOrder. A
            // column added first by a later helper gets ShowOrder -1 and is left out of
            // ColumnsDisplayOrder on load.
            getPageSize(gridId, data, ref billGridConfig);
            getDisplayOrder(gridId, data, ref billGridConfig);
            getColumnsVisible(gridId, data, ref billGridConfig);
            getColumnsWidth(gridId, data, ref billGridConfig);
            getColumnsCaption(gridId, data, ref billGridConfig);
            getColumnsIsBaseInfoExpand(gridId, data, ref billGridConfig);
            getColumnsIsReportFormula(gridId, data, ref billGridConfig);
            getColumnsDataType(gridId, data, ref billGridConfig);
            getColumnsColumnTypeName(gridId, data, ref billGridConfig);
            getColumnsAlign(gridId, data, ref billGridConfig);
            getColumnsFormat(gridId, data, ref billGridConfig);

            using (var dbConn = createDbConn())
            {
                var proxy = new GridCustomConfigStoreProvider_Domain(dbConn);
                // The whole merged list, existing and new rows alike, is handed to Save in one
                // call.
                var result = proxy.Save(billGridConfig);
                if (result.Code == "SUCCESS")
                {
                    // Invalidate rather than write the new config into the cache, so the next load
                    // reflects exactly what the database holds.
                    ClearCache(gridId);
                }
            }
        }

        /// <summary>
        /// SessionManager 內的 getDBname，專供 ICacheManager cache 的 elementID
        /// </summary>
        private string getDBname
        {
            get
            {
                // Any exception while reading the session is logged and turned into an empty name,
                // so cache keys still form.
                try
                {
                    var session = HttpContext.Current?.Session;
                    if (session == null) return string.Empty;

                    if (session[sessionDBNameKey] == null) return string.Empty;

                    return session[sessionDBNameKey].ToString();
                }
                catch (Exception ex)
                {
                    IocInstance.Log.Error("SessionManager.DataBase", ex);
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// 取得登入者EID
        /// </summary>
        private int getSessionUserID
        {
            get
            {
                // Every failure case gives 0: no HTTP context, no session, missing key, or a value
                // int.TryParse cannot read. Callers treat 0 as "not signed in".
                if (HttpContext.Current == null ||
                    HttpContext.Current.Session == null)
                    return 0;

                if (HttpContext.Current.Session[AppConfig.Current.SessionUserIDKey] == null)
                    return 0;

                int result = 0;

                if (int.TryParse(HttpContext.Current.Session[AppConfig.Current.SessionUserIDKey].ToString(), out result))
                {
                    return result;
                }
                else
                    return 0;
            }
        }

        private int GetFrozenColumnCount(GridConfigData data)
        {
            if (data == null) return 0;
            var FrozenColumnCount = 0;
            // A missing key or a null config yields 0, the value new rows record when no frozen
            // count was sent.
            if (data.ContainsKey("FrozenColumnCount")) FrozenColumnCount = ((HashObject)data).GetValue<int>("FrozenColumnCount", 0);
            return FrozenColumnCount;
        }

        private void getDisplayOrder(string gridId, GridConfigData configData, ref List<Bill_GridConfig_Entity> list)
        {
            if (configData == null)
                return;

            object[] dataFiield = null;

            // The order list must be an object array; any other type under this key makes the cast
            // throw.
            if (configData.ContainsKey("ColumnsDisplayOrder")) dataFiield = (object[])configData["ColumnsDisplayOrder"];

            if (dataFiield == null) return;

            // Position becomes ShowOrder: ["a", null, "b"] gives a→0 and b→2, with the null entry
            // skipped and its index left unused.
            for (int i = 0; i < dataFiield.Length; i++)
            {
                object data = dataFiield[i];

                if (data == null)
                {
                    continue;
                }

                Bill_GridConfig_Entity check = new Bill_GridConfig_Entity();
                check.KeyID = gridId;
                check.EID = getSessionUserID;
                check.DataField = data.ToString();

                // List.IndexOf uses the entity's Equals, so whether an existing row is found and
                // updated depends on how that type defines equality for the fields set above.
                int index = list.IndexOf(check);

                if (index >= 0)
                {
                    list[index].ShowOrder = i;
                    continue;
                }

                // A new row created only for ordering marks visibility as unset (-1), so LoadData
                // does not emit a visibility value for it.
                check.IsVisible = -1;
                check.CreateDate = DateTime.Now;
                check.DisplayName = "";
                check.ShowOrder = i;
                check.FrozenCount = GetFrozenColumnCount(configData);

                list.Add(check);
            }
        }

        private void getColumnsVisible(string gridId, GridConfigData configData, ref List<Bill_GridConfig_Entity> list)
        {
            if (configData == null)
                return;
            IHashObject columnsVisibleData = new HashObject();

            if (configData.ContainsKey("ColumnsVisible")) columnsVisibleData = configData.GetValue("ColumnsVisible", new HashObject());

            foreach (KeyValuePair<string, object> field in columnsVisibleData)
            {
                // Convert.ToBoolean maps true/"true" to 1 and false or null to 0. A string it
                // cannot parse throws and aborts the whole save before anything is written.
                int columnsVisible = Convert.ToBoolean(field.Value) ? 1 : 0;

                Bill_GridConfig_Entity check = new Bill_GridConfig_Entity();
                check.EID = getSessionUserID;
                check.DataField = field.Key;
                check.KeyID = gridId;
                check.CreateDate = DateTime.Now;
                check.DisplayName = "";
                check.ShowOrder = -1;

                int index = list.IndexOf(check);

                if (index >= 0)
                {
                    // Only IsVisible is changed on a matched row; its other stored settings stay
                    // as they were.
                    list[index].IsVisible = columnsVisible;
                    continue;
                }

                check.IsVisible = columnsVisible;
                check.FrozenCount = GetFrozenColumnCount(configData);

                list.Add(check);
            }
        }

        private void getColumnsWidth(string gridId, GridConfigData configData, ref List<Bill_GridConfig_Entity> list)
        {
            if (configData == null)
                return;
            IHashObject columnsWidthData = new HashObject();

            if (configData.ContainsKey("ColumnsWidth")) columnsWidthData = configData.GetValue("ColumnsWidth", new HashObject());

            foreach (KeyValuePair<string, object> field in columnsWidthData)
            {
                // Convert.ToDecimal turns null into 0. LoadData only returns widths above 0, so a
                // zero width reads back as absent.
                decimal columnsWidth = Convert.ToDecimal(field.Value);

                Bill_GridConfig_Entity check = new Bill_GridConfig_Entity();
                check.EID = getSessionUserID;
                check.DataField = field.Key;
                check.KeyID = gridId;
                check.CreateDate = DateTime.Now;
                check.DisplayName = "";
                check.IsVisible = -1;
                check.ShowOrder = -1;

                int index = list.IndexOf(check);

                if (index >= 0)
                {
                    list[index].Width = columnsWidth;
                    continue;
                }

                check.Width = columnsWidth;
                check.FrozenCount = GetFrozenColumnCount(configData);

                list.Add(check);
            }
        }

        private void getColumnsIsBaseInfoExpand(string gridId, GridConfigData configData, ref List<Bill_GridConfig_Entity> list)
        {
            if (configData == null)
                return;
            IHashObject columnsIsBaseInfoExpandData = new HashObject();

            if (configData.ContainsKey("ColumnsIsBaseInfoExpand")) columnsIsBaseInfoExpandData = configData.GetValue("ColumnsIsBaseInfoExpand", new HashObject());

            foreach (KeyValuePair<string, object> field in columnsIsBaseInfoExpandData)
            {
                // Same merge as visibility, with the flag stored as 1 or 0 in IsBaseInfoExpand.
                int columnsIsBaseInfoExpand = Convert.ToBoolean(field.Value) ? 1 : 0;

                Bill_GridConfig_Entity check = new Bill_GridConfig_Entity();
                check.EID = getSessionUserID;
                check.DataField = field.Key;
                check.KeyID = gridId;
                check.CreateDate = DateTime.Now;
                check.DisplayName = "";
                check.ShowOrder = -1;

                int index = list.IndexOf(check);

                if (index >= 0)
                {
                    list[index].IsBaseInfoExpand = columnsIsBaseInfoExpand;
                    continue;
                }

                check.IsBaseInfoExpand = columnsIsBaseInfoExpand;
                check.FrozenCount = GetFrozenColumnCount(configData);

                list.Add(check);
            }
        }

        private void getColumnsIsReportFormula(string gridId, GridConfigData configData, ref List<Bill_GridConfig_Entity> list)
        {
            if (configData == null)
                return;

            IHashObject columnsIsReportFormulaData = new HashObject();

            if (configData.ContainsKey("ColumnsIsReportFormula")) columnsIsReportFormulaData = configData.GetValue("ColumnsIsReportFormula", new HashObject());

            foreach (KeyValuePair<string, object> field in columnsIsReportFormulaData)
            {
                // Same merge again, storing the flag in IsReportFormula.
                int columnsIsReportFormula = Convert.ToBoolean(field.Value) ? 1 : 0;

                Bill_GridConfig_Entity check = new Bill_GridConfig_Entity();
                check.EID = getSessionUserID;
                check.DataField = field.Key;
                check.KeyID = gridId;
                check.CreateDate = DateTime.Now;
                check.DisplayName = "";
                check.ShowOrder = -1;

                int index = list.IndexOf(check);

                if (index >= 0)
                {
                    list[index].IsReportFormula = columnsIsReportFormula;
                    continue;
                }

                check.IsReportFormula = columnsIsReportFormula;
                check.FrozenCount = GetFrozenColumnCount(configData);

                list.Add(check);
            }
        }

        private void getColumnsDataType(string gridId, GridConfigData configData, ref List<Bill_GridConfig_Entity> list)
        {
            if (configData == null)
                return;

            IHashObject columnsDataTypeData = new HashObject();

            if (configData.ContainsKey("ColumnsDataType")) columnsDataTypeData = configData.GetValue("ColumnsDataType", new HashObject());

            foreach (KeyValuePair<string, object> field in columnsDataTypeData)
            {
                // Stored as text; LoadData does not read DataType back into the config.
                string columnsDataType = Convert.ToString(field.Value);

                Bill_GridConfig_Entity check = new Bill_GridConfig_Entity();
                check.EID = getSessionUserID;
                check.DataField = field.Key;
                check.KeyID = gridId;
                check.CreateDate = DateTime.Now;
                check.DisplayName = "";
                check.IsVisible = -1;
                check.ShowOrder = -1;

                int index = list.IndexOf(check);

                if (index >= 0)
                {
                    list[index].DataType = columnsDataType;
                    continue;
                }

                check.DataType = columnsDataType;
                check.FrozenCount = GetFrozenColumnCount(configData);

                list.Add(check);
            }
        }

        private void getColumnsColumnTypeName(string gridId, GridConfigData configData, ref List<Bill_GridConfig_Entity> list)
        {
            if (configData == null)
                return;

            IHashObject columnsTypeNameData = new HashObject();

            if (configData.ContainsKey("ColumnsTypeName")) columnsTypeNameData = configData.GetValue("ColumnsTypeName", new HashObject());

            foreach (KeyValuePair<string, object> field in columnsTypeNameData)
            {
                // Read from the "ColumnsTypeName" key. Like DataType, it is saved but not rebuilt
                // by LoadData.
                string columnsTypeName = Convert.ToString(field.Value);

                Bill_GridConfig_Entity check = new Bill_GridConfig_Entity();
                check.EID = getSessionUserID;
                check.DataField = field.Key;
                check.KeyID = gridId;
                check.CreateDate = DateTime.Now;
                check.DisplayName = "";
                check.IsVisible = -1;
                check.ShowOrder = -1;

                int index = list.IndexOf(check);

                if (index >= 0)
                {
                    list[index].ColumnTypeName = columnsTypeName;
                    continue;
                }

                check.ColumnTypeName = columnsTypeName;
                check.FrozenCount = GetFrozenColumnCount(configData);

                list.Add(check);
            }
        }

        private void getColumnsAlign(string gridId, GridConfigData configData, ref List<Bill_GridConfig_Entity> list)
        {
            if (configData == null)
                return;
            IHashObject columnsAlignData = new HashObject();

            if (configData.ContainsKey("ColumnsAlign")) columnsAlignData = configData.GetValue("ColumnsAlign", new HashObject());

            foreach (KeyValuePair<string, object> field in columnsAlignData)
            {
                // Stored as given. LoadData only returns non-blank alignments, so an empty string
                // here reads back as absent.
                string columnsAlign = Convert.ToString(field.Value);

                Bill_GridConfig_Entity check = new Bill_GridConfig_Entity();
                check.EID = getSessionUserID;
                check.DataField = field.Key;
                check.KeyID = gridId;
                check.CreateDate = DateTime.Now;
                check.DisplayName = "";
                check.ShowOrder = -1;

                int index = list.IndexOf(check);

                if (index >= 0)
                {
                    list[index].Align = columnsAlign;
                    continue;
                }

                check.Align = columnsAlign;
                check.FrozenCount = GetFrozenColumnCount(configData);

                list.Add(check);
            }
        }

        private void getColumnsFormat(string gridId, GridConfigData configData, ref List<Bill_GridConfig_Entity> list)
        {
            if (configData == null)
                return;
            IHashObject columnsFormatData = new HashObject();

            if (configData.ContainsKey("ColumnsFormat")) columnsFormatData = configData.GetValue("ColumnsFormat", new HashObject());

            foreach (KeyValuePair<string, object> field in columnsFormatData)
            {
                // Same rule as alignment: a blank format is saved but not returned on load.
                string columnsFormat = Convert.ToString(field.Value);

                Bill_GridConfig_Entity check = new Bill_GridConfig_Entity();
                check.EID = getSessionUserID;
                check.DataField = field.Key;
                check.KeyID = gridId;
                check.CreateDate = DateTime.Now;
                check.DisplayName = "";
                check.ShowOrder = -1;

                int index = list.IndexOf(check);

                if (index >= 0)
                {
                    list[index].Format = columnsFormat;
                    continue;
                }

                check.Format = columnsFormat;
                check.FrozenCount = GetFrozenColumnCount(configData);

                list.Add(check);
            }
        }

        private void getPageSize(string gridId, GridConfigData configData, ref List<Bill_GridConfig_Entity> list)
        {
            if (configData == null)
                return;

            // The grid-level row is touched when either page size or frozen count is sent. If only
            // FrozenColumnCount arrives, PageSize falls back to Settings.DefaultRowCount.
            if (!configData.ContainsKey("PageSize") && !configData.ContainsKey("FrozenColumnCount")) return;
            int pageSize = configData.GetValue("PageSize", Settings.DefaultRowCount);

            Bill_GridConfig_Entity check = new Bill_GridConfig_Entity();
            check.EID = getSessionUserID;
            // The grid-level row uses the grid ID as its DataField, which is how LoadData tells it
            // apart from column rows.
            check.DataField = $"{gridId}";
            check.KeyID = gridId;
            check.CreateDate = DateTime.Now;
            check.DisplayName = "";
            check.IsVisible = -1;
            check.ShowOrder = -1;
            int index = list.IndexOf(check);

            if (index >= 0)
            {
                // An existing grid-level row gets its PageSize updated here, and its FrozenCount
                // too when FrozenColumnCount is sent.
                list[index].PageSize = pageSize;
                // FrozenCount is overwritten only when sent, so a save carrying just PageSize
                // keeps the stored frozen count.
                if (configData.ContainsKey("FrozenColumnCount")) list[index].FrozenCount = GetFrozenColumnCount(configData);
                return;
            }

            // A new grid-level row gets frozen count 0 when none was sent. LoadData omits a page
            // size or frozen count of 0.
            check.PageSize = pageSize;
            check.FrozenCount = GetFrozenColumnCount(configData);

            list.Add(check);
        }

        private void getColumnsCaption(string gridId, GridConfigData configData, ref List<Bill_GridConfig_Entity> list)
        {
            if (configData == null)
                return;
            IHashObject columnsCaption = new HashObject();

            if (configData.ContainsKey("ColumnsCaption")) columnsCaption = configData.GetValue("ColumnsCaption", new HashObject());

            foreach (KeyValuePair<string, object> field in columnsCaption)
            {
                // A null caption is saved as an empty string, and LoadData treats that as no
                // caption.
                string columnsCap = (field.Value ?? "").ToString();

                Bill_GridConfig_Entity check = new Bill_GridConfig_Entity();
                check.EID = getSessionUserID;
                check.DataField = field.Key;
                check.KeyID = gridId;
                check.CreateDate = DateTime.Now;
                check.DisplayName = "";
                check.IsVisible = -1;
                check.ShowOrder = -1;

                int index = list.IndexOf(check);

                if (index >= 0)
                {
                    list[index].DisplayName = columnsCap;
                    continue;
                }

                check.DisplayName = columnsCap;
                check.FrozenCount = GetFrozenColumnCount(configData);

                list.Add(check);
            }
        }
    }
}

/*
 * Keeps a DataTable's DefaultView sort and row filter in the ASP.NET session, so that a table
 * rebuilt from a cache file can get the same view back. InitCacheInfo stores the two strings under
 * "ti_" plus the table name. DealCacheTable later looks them up by item ID and reapplies them, and
 * RemoveTableInfo drops the entry. The item ID given to DealCacheTable must therefore equal the
 * table name used when storing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.SessionState;
using Galbenia.Web.Script.Internal;

namespace Galbenia.Web.Caches
{
    /// <summary>
    /// 数据表缓存
    /// </summary>
    internal sealed class DataTableCache
    {
        private bool isDebugging;
        /// <summary>
        /// 初始化 DataTableCache 类的新实例
        /// </summary>
        public DataTableCache(bool isDebugging)
        {
            this.isDebugging = isDebugging;
        }

        /// <summary>
        /// 格式化缓存ID
        /// </summary>
        /// <param name="sessionID">会话ID</param>
        /// <param name="itemID">缓存项ID</param>
        /// <returns>格式化后缓存ID</returns>
        public static string FormatCacheID(string sessionID, string itemID)
        {
            // For session "s1" and item "t1" this yields "SessionID=s1，ItemID=t1", with a
            // full-width comma as the separator.
            return string.Format("SessionID={0}，ItemID={1}", sessionID, itemID);
        }
        internal static void RemoveTableInfo(HttpSessionState session, string itemID)
        {
            // Does nothing when there is no session; the "ti_" prefix must match the key built in
            // DoGetTableInfo.
            if (session != null)
                session.Remove("ti_" + itemID);
        }
        internal static void RemoveTableInfo(string itemID)
        {
            // Reads HttpContext.Current.Session directly, so this overload needs a current
            // request.
            RemoveTableInfo(HttpContext.Current.Session, itemID);
        }
        public static void InitCacheInfo(DataTable table)
        {
            // Returns silently with no table, no request or no session, leaving any stored entry
            // as it was.
            if (table == null || HttpContext.Current == null || HttpContext.Current.Session == null)
                return;

            HttpSessionState session = HttpContext.Current.Session;

            // The table name serves as the item ID, so callers set TableName first; an unnamed
            // table stores nothing.
            string itemID = table.TableName;
            if (string.IsNullOrEmpty(itemID))
                return;

            DataView view = table.DefaultView;
            bool hasSort = !string.IsNullOrEmpty(view.Sort);

            bool hasFilter = !string.IsNullOrEmpty(view.RowFilter);

            // Creates the session entry when it is missing; empty strings overwrite a previously
            // stored sort or filter, so a later DealCacheTable does not reapply stale settings.
            _DataTableInfo info = GetTableInfo(session, itemID);
            info.Sort = hasSort ? view.Sort : "";
            info.RowFilter = hasFilter ? view.RowFilter : "";
        }
        /// <summary>
        /// When getCount is true only the filter is applied, since order does not change the number
        /// of visible rows.
        /// </summary>
        public static void DealCacheTable(DataTable table, string itemID, bool getCount = false)
        {
            _DataTableInfo info = FindTableInfo(itemID);
            // With no stored entry, for example outside a request or after RemoveTableInfo, the
            // table's view is left untouched.
            if (info == null)
                return;

            bool hasSort = info != null && !string.IsNullOrEmpty(info.Sort);
            bool hasFilter = info != null && !string.IsNullOrEmpty(info.RowFilter);

            DataView view = table.DefaultView;
            if (hasSort && !getCount)
                view.Sort = info.Sort;
            if (hasFilter)
                view.RowFilter = info.RowFilter;
        }
        public static _DataTableInfo FindTableInfo(string itemID)
        {
            if (HttpContext.Current == null)
            {
                return null;
            }

            HttpSessionState session = HttpContext.Current.Session;

            if (session == null)
            {
                return null;
            }

            return DoGetTableInfo(session, itemID, false);
        }
        public static _DataTableInfo GetTableInfo(HttpSessionState session, string itemID)
        {
            return DoGetTableInfo(session, itemID, true);
        }
        /// <summary>
        /// With create false, a missing entry or a missing session gives null; with create true, a
        /// missing entry is added to the session, and a null session throws
        /// InvalidOperationException.
        /// </summary>
        private static _DataTableInfo DoGetTableInfo(HttpSessionState session, string itemID, bool create = false)
        {
            string key = "ti_" + itemID;
            _DataTableInfo info = session == null ? null : (_DataTableInfo)session[key];
            if (info == null && create)
            {
                if (session == null)
                    throw new InvalidOperationException(@"找不到 Session");
                info = new _DataTableInfo();
                session[key] = info;
            }
            return info;
        }
    }
}

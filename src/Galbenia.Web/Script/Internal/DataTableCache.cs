/*
 * Stores DataTables keyed by session and item ID in two tiers: an optional memcached tier tried
 * first, and a file tier used for misses and for writes the memcached tier did not accept.
 * Per-item sort and row-filter settings are kept separately in the ASP.NET session under a
 * prefixed key, so a table read back from the store can have its view settings reapplied. Removing
 * a table also drops its session info, while clearing a session or everything touches both tiers.
 */
namespace Galbenia.Web.Script.Internal {
	using System.Data;
	using System.Web;
	using System.Diagnostics;
	using Galbenia.Logging;
	using System.Web.SessionState;
	using System;
	using Galbenia.Web.Caches;

	internal sealed class DataTableCache {
		/// <summary>
		/// Session keys for table info are this prefix plus the item ID; for example, item "orders"
		/// is stored under "ti_orders".
		/// </summary>
		private const string TableInfoPrefix = "ti_";

		private bool isDebugging;
		private MemcachedStore memCache;
		private FileCacheStore fileCache;

		/// <summary>
		/// The file tier is always created, but the memcached tier only when useMemCacheD is true,
		/// so every method checks memCache for null.
		/// </summary>
		public DataTableCache(bool useMemCacheD, string cacheFilePath, bool isDebugging) {
			this.isDebugging = isDebugging;
			if (useMemCacheD) {
				this.memCache = new MemcachedStore(isDebugging);
			}
			this.fileCache = new FileCacheStore(cacheFilePath, isDebugging);
		}

		/// <summary>
		/// 写入表到缓存
		/// </summary>
		public void Write(string sessionID, string itemID, DataTable table, Stopwatch watch) {
			// The file tier is used when there is no memcached tier or its Write returns false, so
			// each call writes to only one of the two tiers.
			bool isWritten = false;
			if (this.memCache != null) {
				isWritten = this.memCache.Write(sessionID, itemID, table, watch);
			}
			if (!isWritten) {
				this.fileCache.Write(sessionID, itemID, table, watch);
			}
		}

		/// <summary>
		/// 从缓存读表
		/// </summary>
		public DataTable Read(string sessionID, string itemID, Stopwatch watch) {
			// A memcached miss (null) falls through to the file tier, which finds tables that were
			// written to files after a refused memcached write.
			DataTable table = null;
			if (this.memCache != null) {
				table = this.memCache.Read(sessionID, itemID, watch);
			}
			if (table == null) {
				table = this.fileCache.Read(sessionID, itemID, watch);
			}
			return table;
		}

		/// <summary>
		/// 移除某一个表的缓存
		/// </summary>
		public void Remove(string sessionID, string itemID) {
			// Only the tier that holds the table is removed: memcached if it reports the item,
			// otherwise the file tier.
			if (this.memCache != null && this.memCache.Exists(sessionID, itemID)) {
				this.memCache.Remove(sessionID, itemID);
			}
			else {
				this.fileCache.Remove(sessionID, itemID);
			}
			// The session-side sort and filter info is dropped in both branches; this reads
			// HttpContext.Current, so Remove needs a current HTTP context.
			RemoveTableInfo(itemID);
		}

		/// <summary>
		/// 移除当前Session的所有缓存
		/// </summary>
		public void Clear(string sessionID) {
			if (this.memCache != null) {
				this.memCache.Clear(sessionID);
			}
			this.fileCache.Clear(sessionID);
		}

		/// <summary>
		/// 判断表缓存是否存在
		/// </summary>
		public bool Exists(string sessionID, string itemID) {
			if (this.memCache != null && this.memCache.Exists(sessionID, itemID)) {
				return true;
			}
			return this.fileCache.Exists(sessionID, itemID);
		}

		/// <summary>
		/// 清除所有Session的所有缓存
		/// </summary>
		public void ClearAll() {
			if (this.memCache != null) {
				this.memCache.ClearAll();
			}
			this.fileCache.ClearAll();
		}

		/// <summary>
		/// Used only for log messages; for example, session "abc" and item "t1" give
		/// "SessionID=abc，ItemID=t1".
		/// </summary>
		public static string FormatCacheID(string sessionID, string itemID) {
			return string.Format("SessionID={0}，ItemID={1}", sessionID, itemID);
		}
		#region Session操作TableInfo
		/// <summary>
		/// With create true, a missing entry is created and stored in the session, and a missing
		/// session throws. With create false, the result is null when either the session or the
		/// entry is absent.
		/// </summary>
		private static _DataTableInfo DoGetTableInfo(string itemID, bool create) {
			string itemKey = TableInfoPrefix + itemID;
			HttpSessionState session = HttpContext.Current.Session;
			_DataTableInfo answer = session == null ? null : (_DataTableInfo)session[itemKey];
			if (answer == null && create) {
				if (session == null) {
					throw new InvalidOperationException("找不到 Session");
				}
				answer = new _DataTableInfo();
				session[itemKey] = answer;
			}
			return answer;
		}

		internal static void RemoveTableInfo(HttpSessionState session, string itemID) {
			if (session != null) {
				session.Remove(TableInfoPrefix + itemID);
			}
		}

		internal static void RemoveTableInfo(string itemID) {
			RemoveTableInfo(HttpContext.Current.Session, itemID);
		}

		public static _DataTableInfo FindTableInfo(string itemID) {
			return DoGetTableInfo(itemID, false);
		}

		public static _DataTableInfo GetTableInfo(string itemID) {
			return DoGetTableInfo(itemID, true);
		}

		/// <summary>
		/// Records the table's current DefaultView sort and row filter under its TableName. Empty
		/// strings are stored when these are unset, so values left from an earlier table with the
		/// same name are overwritten. Does nothing when there is no session or no table name.
		/// </summary>
		public static void InitCacheInfo(DataTable table) {
			HttpSessionState session = HttpContext.Current.Session;
			string itemID = table.TableName;
			if (session == null || string.IsNullOrEmpty(itemID))
				return;

			DataView view = table.DefaultView;
			bool hasSort = !string.IsNullOrEmpty(view.Sort);
			bool hasRowFilter = !string.IsNullOrEmpty(view.RowFilter);

			_DataTableInfo info = GetTableInfo(itemID);
			if (hasSort)
				info.Sort = view.Sort;
			else
				info.Sort = "";
			if (hasRowFilter)
				info.RowFilter = view.RowFilter;
			else
				info.RowFilter = "";
		}

        /// <summary>
        /// 根据缓存信息进行相应的处理(仅用于临时解决问题，临时变量）
        /// </summary>
        public static void DealCacheTable(DataTable table,string itemID,bool getCount=false)
        {
            // Reapplies the saved sort and row filter to the table's DefaultView. The sort is
            // skipped when getCount is true, because sorting does not change the row count.
            // Missing info leaves the view unchanged.
            _DataTableInfo info = DataTableCache.FindTableInfo(itemID);
            bool hasSort = info != null && !string.IsNullOrEmpty(info.Sort);
            bool hasRowFilter = info != null && !string.IsNullOrEmpty(info.RowFilter);
            DataView view = table.DefaultView;
            if (hasSort&&!getCount)
                view.Sort = info.Sort;
            if (hasRowFilter)
                view.RowFilter = info.RowFilter;
        }

		#endregion
	}
}

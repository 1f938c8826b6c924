/*
 * Caches per-session paging data in the ASP.NET Cache. When an external record threshold is
 * configured, large DataTables move to the DataTableCache store: the table is written on a
 * background thread under a named mutex built from the session and item IDs. Meanwhile the Cache
 * holds only a marker with a weak reference, and the request's Items keep the live table. Get
 * resolves a marker through Items, the weak reference or the external store, waiting on the same
 * mutex for a pending write. Remove and Clear delete both the external copy and the Cache entries.
 */
namespace Galbenia.Web.Script {
	using System;
	using System.Collections;
	using System.Configuration;
	using System.Web;
	using System.Web.Caching;
	using System.Data;
	using System.Diagnostics;
	using System.Collections.Generic;
	using System.Threading;
	using Galbenia.Logging;
	using Galbenia.Web.Script.Internal;
	using Galbenia.Configuration;

	//NormalCache
	internal class NormalCacheManager : IPagerDataSourceCacheProvider {

		/// <summary>
		/// Stored in the Cache in place of a large table. The weak reference lets the live table be
		/// reused until it is collected, and Filter and Sort carry its view settings over to a copy
		/// reloaded from the store.
		/// </summary>
		private sealed class DataTableCacheInfo {
			public WeakReference TableReference;
			public string Filter = string.Empty;
			public string Sort = string.Empty;
		}

		/// <summary>
		/// Bundles the arguments for the background write thread, which receives a single object.
		/// </summary>
		private sealed class ThreadStartParam {
			public string SessionID;
			public string ItemID;
			public DataTableCacheInfo Info;
			public DataTable Table;
		}

		private bool isDebugging;
		private DataTableCache tableCache;
		/// <summary>
		/// int.MinValue means no threshold was configured, which turns the external cache off.
		/// Configured values are clamped to at least -1, so -1 sends every DataTable, even an empty
		/// one, to the external store.
		/// </summary>
		private int recordThreshold = int.MinValue;

		public NormalCacheManager(bool isDebugging) {
			this.isDebugging = isDebugging;
			string thresholdStr = Galbenia.Configuration.AppSettings.GetString("SessionCache.ExternalCacheRecordThreshold");
			if (!string.IsNullOrEmpty(thresholdStr)) {
				// Example: a setting of "500" sends tables with more than 500 rows out, and "-5"
				// becomes -1. A non-numeric setting makes int.Parse throw here.
				this.recordThreshold = Math.Max(int.Parse(thresholdStr), -1);
				string providerName = Galbenia.Configuration.AppSettings.GetString("SessionCache.ExternalCacheProvider");
				// Only the provider name memcached, in any letter case, enables the memcached
				// tier; any other or missing name uses files only.
				bool useMemcached = (providerName != null) && (providerName.ToLower() == "memcached");
				string path = Galbenia.Configuration.AppSettings.GetString("SessionCache.FilePath");
				this.tableCache = new DataTableCache(useMemcached, path, isDebugging);
				// Each manager constructed with a threshold wipes every external entry, so no
				// table written before construction is served.
				ClearAll();
			}
		}

		public void Add(string sessionID, string itemID, object data) {
			string cacheKey = SessionCacheManager.GetCacheKey(sessionID, itemID);
			HttpContext context = HttpContext.Current;
			Cache cache = context.Cache;
			// Non-table data, small tables and all data when no threshold is set stay in the Cache
			// with a 12-hour absolute expiry.
			if (!this.GetNeedExternalCache(data)) {
				cache.Insert(cacheKey, data, null, DateTime.Now.AddHours(12D), TimeSpan.Zero);
			} else {
				DataTable table = (DataTable)data;
				// The table name is set to the item ID because InitCacheInfo uses TableName as the
				// key of the session sort and filter info.
				table.TableName = itemID;
				DataTableCache.InitCacheInfo(table);

				DataTableCacheInfo info = new DataTableCacheInfo();
				info.TableReference = new WeakReference(table);
				// The Cache receives only the marker. The strong reference in context.Items keeps
				// the table alive for this request; afterwards only the weak reference and, until
				// it finishes, the writer thread hold it.
				cache.Insert(cacheKey, info);
				context.Items[cacheKey] = table;

				// The store write runs on a background thread so the request does not wait for it;
				// readers synchronize with it through the mutex named by GetMutexName.
				Thread thread = new Thread(new ParameterizedThreadStart(Thread_WriteDataTable));
				thread.IsBackground = true;
				ThreadStartParam param = new ThreadStartParam();
				param.Info = info;
				param.SessionID = sessionID;
				param.ItemID = itemID;
				param.Table = table;
				thread.Start(param);
			}
		}

		public void Clear(string sessionID) {
			if (this.UseExternalCache) {
				this.tableCache.Clear(sessionID);
			}
			// Removes every Cache key that starts with "__" plus the session ID. The keys are
			// collected first so that nothing is removed from the Cache while it is being
			// enumerated.
			string removeKeyPrefix = "__" + sessionID;
			IList<string> list = new List<string>();
			Cache cache = HttpContext.Current.Cache;
			foreach (DictionaryEntry en in cache) {
				string key = (string)en.Key;
				if (key.StartsWith(removeKeyPrefix)) {
					list.Add(key);
				}
			}
			foreach (string cacheKey in list) {
				cache.Remove(cacheKey);
			}
		}

		public void ClearAll() {
			if (this.tableCache == null)
				return;
			// Failures are logged as fatal and swallowed, so a failing store does not stop
			// construction.
			try {
				this.tableCache.ClearAll();
			}
			catch (Exception e) {
				Galbenia.Logging.Log.Fatal("清理所有缓存失败", e);
			}
		}

		public object Get(string sessionID, string itemID) {
			HttpContext context = HttpContext.Current;
			string cacheKey = SessionCacheManager.GetCacheKey(sessionID, itemID);
			object value = context.Cache.Get(cacheKey);
			// A missing entry is looked up externally unless context.Items contains the cache key
			// plus "_removed".
			if ((value == null) && !context.Items.Contains(cacheKey + "_removed")) {
				if (this.UseExternalCache) {
					// If the store does not yet have the table, a write may still be running:
					// WaitWriteEnd blocks until the writer releases the mutex, and only then is
					// the store checked again.
					if (!this.CheckRestoreCache(context, sessionID, itemID, cacheKey, ref value)) {
						Stopwatch watch = Stopwatch.StartNew();
						if (this.WaitWriteEnd("取缓存时", sessionID, itemID, watch)) {
							this.CheckRestoreCache(context, sessionID, itemID, cacheKey, ref value);
						}
					}
				}
				if (value == null) {
					this.DebugLogState("缓存丢失：{0}", sessionID, itemID);
				}
			}
			// A marker is resolved to a table from this request's Items or else through LoadCache.
			// A loaded table is put back in Items so that later Gets in the same request reuse it.
			if (value is DataTableCacheInfo) {
				DataTableCacheInfo info = (DataTableCacheInfo)value;
				value = context.Items[cacheKey];
				if (value == null) {
					DataTable table = this.LoadCache(sessionID, itemID, info);
					if (table != null) {
						table.TableName = itemID;
						value = table;
						context.Items[cacheKey] = value;
					}
				}
			}
			return value;
		}

		public void Remove(string sessionID, string itemID) {
			// A null session ID falls back to the current session's ID.
			if (sessionID == null) {
				sessionID = SessionCacheManager.SessionID;
			}
			string cacheKey = SessionCacheManager.GetCacheKey(sessionID, itemID);
			HttpContext context = HttpContext.Current;
			Cache cache = context.Cache;
			// External removal is skipped while context.Items holds "__initializing". Otherwise it
			// runs when the Cache has no entry (the table may live only in the store) or holds a
			// marker, but not for ordinary cached values.
			if ((this.tableCache != null) && !context.Items.Contains("__initializing")) {
				object value = cache.Get(cacheKey);
				bool hasInfo = value is DataTableCacheInfo;
				if ((value == null) || hasInfo) {
					this.RemoveTableCache(hasInfo, sessionID, itemID);
				}
			}
			SessionCacheManager.RemoveFromHttpContextCache(cache, cacheKey);
		}

		/// <summary>
		/// Mutex names are capped at 260 characters, so two keys that share their first 260
		/// characters share one mutex.
		/// </summary>
		private string GetMutexName(string sessionID, string itemID) {
            string result = sessionID + "_" + itemID;
			return (result.Length <= 260) ? result : result.Substring(0, 260);
		}

		private DataTable LoadCache(string sessionID, string itemID, DataTableCacheInfo cacheInfo) {
            if ((cacheInfo.TableReference != null) && ((DataTable)cacheInfo.TableReference.Target) != null)
            {
				// Saves the live table's view filter and sort in the cache info, so a later
				// reload can reapply them.
				cacheInfo.Filter = ((DataTable)cacheInfo.TableReference.Target).DefaultView.RowFilter;
				cacheInfo.Sort = ((DataTable)cacheInfo.TableReference.Target).DefaultView.Sort;
			}

			// A table that has not been collected is returned directly. Otherwise the reference is
			// cleared under a lock on the marker, and the table is read from the store after any
			// pending write, with the saved filter and sort reapplied.
			if ((cacheInfo.TableReference != null) && cacheInfo.TableReference.IsAlive) {
				this.DebugLogState("表没被回收：{0}", sessionID, itemID);
				return (DataTable)cacheInfo.TableReference.Target;
			}
			if (cacheInfo.TableReference != null) {
				lock (cacheInfo) {
					cacheInfo.TableReference = null;
				}
				this.DebugLogState("表已被回收：{0}", sessionID, itemID);
			}
			Stopwatch watch = Stopwatch.StartNew();
			this.WaitWriteEnd("读缓存时", sessionID, itemID, watch);
			DataTable table = this.tableCache.Read(sessionID, itemID, watch);
			if (table == null) return null;

			table.DefaultView.RowFilter = cacheInfo.Filter;
			table.DefaultView.Sort = cacheInfo.Sort;

			return table;
		}

		/// <summary>
		/// If the named mutex already exists, a writer may hold it, so this waits for it, releases
		/// it at once and returns true. If this call created the mutex, no writer exists, so it
		/// returns false without waiting. An abandoned mutex counts as acquired.
		/// </summary>
		private bool WaitWriteEnd(string state, string sessionID, string itemID, Stopwatch watch) {
			string name = this.GetMutexName(sessionID, itemID);
			bool result;
			using (Mutex mutex = new Mutex(false, name, out result)) {
				if (!result) {
					try {
						mutex.WaitOne();
					}
					catch (AbandonedMutexException) {
					}
					mutex.ReleaseMutex();
					this.DebugLog("{0}等待缓存写完成：费时 {1:n0}毫秒，SessionID {2}，ItemID {3}", new object[] {
						state,
						watch.ElapsedMilliseconds,
						sessionID,
						itemID
					});
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True only when a threshold was configured, because configured values are clamped to -1
		/// or more and the unset value is int.MinValue.
		/// </summary>
		private bool UseExternalCache {
			get {
				return (this.recordThreshold >= -1);
			}
		}

		private void DebugLog(string format, params object[] args) {
			if (!this.isDebugging) return;

			string log = string.Format(format, args);
			Log.Info(log);
		}

		private void DebugLogState(string format, string sessionID, string itemID) {
			string cacheID = DataTableCache.FormatCacheID(sessionID, itemID);
			this.DebugLog(format, new object[] { cacheID });
		}

		/// <summary>
		/// When the store has the table, a new marker without a weak reference goes into the Cache
		/// so that LoadCache reads from the store; the return value says whether that happened.
		/// </summary>
		private bool CheckRestoreCache(HttpContext context, string sessionID, string itemID, string key, ref object answer) {
			if (this.tableCache.Exists(sessionID, itemID)) {
				answer = new DataTableCacheInfo();
				context.Cache.Insert(key, answer);
				this.DebugLogState("表恢复使用缓存：{0}", sessionID, itemID);
				return true;
			}
			return false;
		}

		private bool GetNeedExternalCache(object data) {
			if (this.UseExternalCache && (data is DataTable)) {
				DataTable table = (DataTable)data;
				return (table.Rows.Count > this.recordThreshold);
			}
			return false;
		}

		/// <summary>
		/// Waits for any earlier write of the same key, then holds the named mutex for the whole
		/// write so that readers in WaitWriteEnd block until it ends. Errors are logged and not
		/// rethrown, since no caller awaits this thread.
		/// </summary>
		private void Thread_WriteDataTable(object state) {
			ThreadStartParam param = (ThreadStartParam)state;
			string sessionID = param.SessionID;
			string itemID = param.ItemID;
			Mutex mutex = null;

			try {
				Stopwatch watch = Stopwatch.StartNew();
				this.WaitWriteEnd("写缓存时", sessionID, itemID, watch);
				string name = this.GetMutexName(sessionID, itemID);
				mutex = new Mutex(false, name);
				try {
					mutex.WaitOne();
				}
				catch (AbandonedMutexException) {
				}
				this.tableCache.Write(sessionID, itemID, param.Table, watch);
			}
			catch (Exception e) {
				Log.Fatal(string.Format("写表到缓存“{0}”失败", new object[] { DataTableCache.FormatCacheID(sessionID, itemID) }), e);
			}
			finally {
				// Releasing the table reference here leaves the marker's weak reference as the
				// thread's only link to the table.
				param.Table = null;
				if (mutex != null) {
					mutex.ReleaseMutex();
					mutex.Close();
				}
			}
		}

		private void RemoveTableCache(bool hasCacheInfo, string sessionID, string itemID) {
			// Elapsed time comes from Environment.TickCount and is logged only when a removal
			// takes more than one second.
			int removeBegin = Environment.TickCount;
			// A marker means the table was sent to the store, so the existence check is skipped.
			if (hasCacheInfo || this.tableCache.Exists(sessionID, itemID)) {
				this.tableCache.Remove(sessionID, itemID);
			}
			int diff = Environment.TickCount - removeBegin;
			if (diff > 1000) {
				string cacheID = SessionCacheManager.GetCacheKey(sessionID, itemID);
				Log.Info(string.Format("移除TableCache“{0}”费时 {1}", new object[] { cacheID, diff }));
			}
		}
	}
}

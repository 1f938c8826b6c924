/*
 * Keeps paging data in memcached under keys from SessionCacheManager.GetCacheKey, with the
 * lifetime from GetValidFor. Clearing a session goes through SessionCacheList, which receives
 * RemoveInternal as the per-item removal callback, while ClearAll flushes memcached entirely.
 */
namespace Galbenia.Web.Script {
	using System;
	using System.Web;
	using Galbenia.Web.Script.Internal;
	using Galbenia.Logging;
	using Enyim.Caching;
	using Galbenia.Configuration;

	//MemcacheManager
	internal class MemcacheManager : CacheStoreBase, IPagerDataSourceCacheProvider {

		private global::Enyim.Caching.MemcachedClient memcached;

		public MemcacheManager(bool isDebugging) : base(isDebugging) {
			this.isDebugging = isDebugging;
			this.memcached = global::Galbenia.Web.Script.Internal.MemcachedClient.CreateMemcached();
		}

		public void Add(string sessionID, string itemID, object data) {
			string cacheKey = SessionCacheManager.GetCacheKey(sessionID, itemID);
			// StoreMode.Replace writes only over an existing key; memcached rejects the store when
			// the key is absent.
			this.memcached.Store(global::Enyim.Caching.Memcached.StoreMode.Replace, cacheKey, data, SessionCacheManager.GetValidFor());
		}

		public void Clear(string sessionID) {
			new SessionCacheList(sessionID, isDebugging).Clear(RemoveInternal);
		}

		public void ClearAll() {
			this.memcached.FlushAll();
		}

		public object Get(string sessionID, string itemID) {
			string cacheKey = SessionCacheManager.GetCacheKey(sessionID, itemID);
			object data = this.memcached.Get(cacheKey);

			return data;
		}

		public void Remove(string sessionID, string itemID) {
			// Exceptions from the memcached client are caught here and logged only in debug mode.
			try {
				string cacheKey = SessionCacheManager.GetCacheKey(sessionID, itemID);
				this.memcached.Remove(cacheKey);
			}
			catch (Exception e) {
				this.DebugInfo(e.ToString());
			}
		}

		private void RemoveInternal(string sessionID, string itemID) {
			this.Remove(sessionID, itemID);
		}
	}
}

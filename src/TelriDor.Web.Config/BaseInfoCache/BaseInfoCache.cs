using Galbenia.Dependency;
using Galbenia.Web.Caches;
using Galbenia.Web.Script;

namespace TelriDor.Web.Config.BaseInfoCache
{
    /// <summary>
    /// Base of the per-type base-info caches (area, cargo, partner, product...): each row is held
    /// in its cache region under its key as an IHashObject of lower-cased field names.
    /// </summary>
    public abstract class BaseInfoCache
    {
        protected readonly IIocResolver _iocResolver;

        protected BaseInfoCache(BaseInfoCacheParam baseInfoCacheParam)
        {
            _iocResolver = IocManager.Instance;
        }

        protected abstract void CacheAllBaseInfo();

        public abstract object CacheBaseInfo(string key);

        public abstract object GetValue(string key, string datafield);

        public abstract IHashObject GetValue(string key);

        public abstract void ClearBaseInfo(string key);

        public abstract void RefreshAllCacheBaseInfo();

        /// <summary>
        /// A cache with no partial refresh of its own refreshes all of its rows.
        /// </summary>
        public virtual void RefreshPartCacheBaseInfo()
        {
            RefreshAllCacheBaseInfo();
        }

        protected void SetBaseInfo(ICache cache, string key, object value)
        {
            cache.Set(key, value);
        }

        /// <summary>
        /// The row handler of SelectAction: stores one row under the value of its key column
        /// (as Select_Redis does on Redis).
        /// </summary>
        protected void SetAllBaseInfo(ICache cache, IHashObject row, string keyName)
        {
            SetBaseInfo(cache, row.GetValue<string>(keyName, "-1"), row);
        }

        /// <summary>
        /// The row of the key; a key not cached yet is read from the database through
        /// CacheBaseInfo, which stores it.
        /// </summary>
        protected IHashObject GetBaseInfo(ICache cache, string key)
        {
            return (cache.GetOrDefault(key) ?? CacheBaseInfo(key)) as IHashObject;
        }

        protected object GetBaseInfo(ICache cache, string key, string datafield)
        {
            var row = GetBaseInfo(cache, key);
            return row != null && row.ContainsKey(datafield) ? row[datafield] : null;
        }
    }
}

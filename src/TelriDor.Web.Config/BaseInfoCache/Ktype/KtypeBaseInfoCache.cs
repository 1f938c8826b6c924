/*
 * Keeps ktype rows in a named cache and loads all of them at construction, whatever the cache
 * type. The load asks the data provider for every row and writes each one under its key field.
 * Single ids are refreshed through CacheBaseInfo, and reads use the base helpers with a lowercased
 * field name.
 */
using TelriDor.Web;
using Galbenia.Web.Caches;
using Galbenia.Web.Script;
using System;
using TelriDor;

namespace TelriDor.Web.Config.BaseInfoCache.Ktype
{
    public class KtypeBaseInfoCache : BaseInfoCache
    {
        private const string _keyName = "kid";
        ICache _cacheKtype;
        KtypeBaseInfoCacheDataProvider _ktypeDataProvider = null;
        private bool _alreadyCache = false;
        //缓存的名字，和保存的磁盘上的文件名
        private readonly string _cacheName = "bas_stock";

        public KtypeBaseInfoCache(BaseInfoCacheParam baseInfoCacheParam)
            : base(baseInfoCacheParam)
        {
            // The cache name is CacheKey plus "_bas_stock", lowercased for the lookup, with an
            // empty prefix.
            this._cacheName = baseInfoCacheParam.CacheKey + "_bas_stock";
            _cacheKtype = _iocResolver.Resolve<ICacheManager>().GetCache(_cacheName.ToLower(), "");
            _ktypeDataProvider = new KtypeBaseInfoCacheDataProvider(baseInfoCacheParam.connectionString);
            this.CacheAllBaseInfo();
        }

        protected override void CacheAllBaseInfo()
        {
            if (false == _alreadyCache)
            {
                // The rows returned by the load are written to _cacheKtype under their key field.
                foreach (IHashObject row in (IHashObjectList)_ktypeDataProvider.CacheAllBaseInfo())
                {
                    // Convert.ToString gives an empty string for a null kid, so any such rows
                    // share one entry.
                    SetBaseInfo(_cacheKtype, Convert.ToString(row[_keyName]), row);
                }
                // Set only after every row is written, so if the query or a write throws, the flag
                // stays false and the next call loads again.
                _alreadyCache = true;
            }
        }

        public override object CacheBaseInfo(string key)
        {
            var result = _ktypeDataProvider.CacheBaseInfo(key);

            if (result != null)
            {
                // Only a found row is stored; an unknown id returns null without touching the
                // cache.
                SetBaseInfo(_cacheKtype, key, result);
            }
            return result;
        }


        public override object GetValue(string key, string datafield)
        {
            //数据都是小写，这里的datafield强制转小写防止页面上字段大小写错误时无法获取缓存数据
            return this.GetBaseInfo(_cacheKtype, key, datafield.ToLower());
        }

        public override void ClearBaseInfo(string key)
        {
            // The removal is started but not awaited.
            _cacheKtype.RemoveAsync(key);
        }

        public override IHashObject GetValue(string key)
        {
            return this.GetBaseInfo(_cacheKtype, key);
        }


        public override void RefreshAllCacheBaseInfo()
        {
            // Like the initial load, the rows are written into the cache again.
            _alreadyCache = false;
            // Clearing the flag is what lets the guarded load run again; existing entries are
            // overwritten, not removed first.
            this.CacheAllBaseInfo();
        }
    }
}

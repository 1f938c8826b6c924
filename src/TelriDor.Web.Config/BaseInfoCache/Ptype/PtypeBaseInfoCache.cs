/*
 * Keeps ptype rows in a named cache taken from the cache manager with the configured prefix, and
 * fills it from stored procedures. The constructor stores the connection string, account id and
 * image root before running the full load. That load only queries when Redis caching is on and the
 * cache is a RedisCoreCache. Without Redis, entries come from single-id loads in CacheBaseInfo and
 * from the partial refresh through SelectAction. Reads go through the base helpers with lowercased
 * field names.
 */
using Galbenia.Web.Caches;
using Galbenia.Web.Caches.Configuration;
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks.Caching;
using TelriDor.Web.FrameWorks.Caching.Redis;
using System;
using System.Diagnostics;

namespace TelriDor.Web.Config.BaseInfoCache.Ptype
{
    public class PtypeBaseInfoCache : BaseInfoCache
    {
        /// <summary>
        /// Key column name passed to the Redis and SelectAction loaders.
        /// </summary>
        private const string _keyName = "pid";
        ICache _cachePtype;
        PtypeBaseInfoCacheDataProvider _ptypeDataProvider = null;
        protected readonly string connectionString;
        protected readonly int accountId;
        protected readonly string goodsimg;
        /// <summary>
        /// Set before the full load runs, so a load that throws is not retried through this guard.
        /// </summary>
        private bool _alreadyCache = false;
        //缓存的名字，和保存的磁盘上的文件名
        private readonly string _cacheName = "bas_ptype";
        public PtypeBaseInfoCache(BaseInfoCacheParam baseInfoCacheParam)
            : base(baseInfoCacheParam)
        {
            //使用不同db的时候，key要有区分
            this._cacheName = baseInfoCacheParam.CacheKey + "_bas_ptype";
            // Unlike the btype and ktype caches, this cache is resolved with
            // baseInfoCacheParam.Prefix rather than an empty prefix.
            _cachePtype = _iocResolver.Resolve<ICacheManager>().GetCache(_cacheName.ToLower(), baseInfoCacheParam.Prefix);
            _ptypeDataProvider = new PtypeBaseInfoCacheDataProvider(baseInfoCacheParam.connectionString, baseInfoCacheParam.CacheKey, baseInfoCacheParam.GoodsImg);
            connectionString = baseInfoCacheParam.connectionString;
            accountId = baseInfoCacheParam.AccountId;
            goodsimg = baseInfoCacheParam.GoodsImg;
            // Stays last because the full load needs the three fields assigned just above.
            this.CacheAllBaseInfo();
        }

        protected override void CacheAllBaseInfo()
        {
            if (false == _alreadyCache)
            {
                if (RedisExts.IsUseRedisCache && _cachePtype is RedisCoreCache)
                {
                    _alreadyCache = true;
                    //先搞个监控器
                    var watch = Stopwatch.StartNew();
                    watch.Start();
                    using (DbContext context = new DbContext(connectionString))
                    {
                        var options = new RedisCacheOptions();
                        
                        SqlDbParameters parameters = new SqlDbParameters();
                        parameters.Add("@AccountID", accountId);
                        parameters.Add("@RootUrl",goodsimg);
                        context.Select_Redis("GP_Cache_PtypeBaseInfo", _keyName, (RedisCoreCache)_cachePtype, parameters);
                    }

                    watch.Stop();
                }
            }
        }

        public override object CacheBaseInfo(string key)
        {
            // Stores the row only when the provider found one; an unknown id returns null and
            // leaves the cache as it was.
            var result = _ptypeDataProvider.CacheBaseInfo(key);

            if (result != null)
            {
                SetBaseInfo(_cachePtype, key, result);
            }
            return result;
        }


        public override object GetValue(string key, string datafield)
        {
            //数据都是小写，这里的datafield强制转小写防止页面上字段大小写错误时无法获取缓存数据
            return this.GetBaseInfo(_cachePtype, key, datafield.ToLower());
        }

        public override void ClearBaseInfo(string key)
        {
            // Started without await, so the entry may still exist when this returns.
            _cachePtype.RemoveAsync(key);
        }

        public override IHashObject GetValue(string key)
        {
            return this.GetBaseInfo(_cachePtype, key);
        }

        public override void RefreshPartCacheBaseInfo()
        {
            using (DbContext context = new DbContext(connectionString))
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@AccountID", accountId);
                parameters.Add("@RootUrl", goodsimg);
                // This path runs for any cache: Redis caches use Select_Redis, and other caches
                // receive rows through SelectAction with the base SetAllBaseInfo callback.
                if (RedisExts.IsUseRedisCache && _cachePtype is RedisCoreCache)
                {
                    context.Select_Redis("GP_Cache_UpdatePtypeBaseInfo", _keyName, (RedisCoreCache)_cachePtype, parameters);
                }
                else
                {
                    context.SelectAction("GP_Cache_UpdatePtypeBaseInfo", SetAllBaseInfo, _keyName, _cachePtype, parameters);
                }
            }
        }

        public override void RefreshAllCacheBaseInfo()
        {
            //非常有意义的判断，暂时，这里只在用到redis的时候才重新更新缓存
            if (RedisExts.IsUseRedisCache && _cachePtype is RedisCoreCache)
            {
                // Has no _alreadyCache check, so each call runs the full procedure again;
                // non-Redis caches are left unchanged.
                using (DbContext context = new DbContext(connectionString))
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@AccountID", accountId);
                    parameters.Add("@RootUrl", goodsimg);
                    context.Select_Redis("GP_Cache_PtypeBaseInfo", _keyName, (RedisCoreCache)_cachePtype, parameters);
                }
            }
        }
    }
}

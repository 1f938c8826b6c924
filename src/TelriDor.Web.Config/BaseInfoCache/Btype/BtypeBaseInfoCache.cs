/*
 * Keeps btype rows in a named cache from the cache manager and fills it from stored procedures
 * through a DbContext. The constructor stores the connection string, account id and image root,
 * then runs the full load. That load only queries when Redis caching is on and the resolved cache
 * is a RedisCoreCache. With any other cache, entries arrive one id at a time through CacheBaseInfo
 * or through the partial refresh. Reads go through the base class helpers with a lowercased field
 * name, and BtypeBaseInfoSetting calls the refresh methods, sometimes from background threads.
 */
using TelriDor.DbConnection;
using Galbenia.Web.Caches;
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using System;
using TelriDor.Web.FrameWorks.Caching;
using TelriDor.Web.FrameWorks.Caching.Redis;
using System.Diagnostics;

namespace TelriDor.Web.Config.BaseInfoCache.Btype
{
    public class BtypeBaseInfoCache : BaseInfoCache
    {
        /// <summary>
        /// Column name handed to the Redis and SelectAction loaders as the key field of each row.
        /// </summary>
        private const string _keyName = "bid";
        ICache _cacheBtype;
        BtypeBaseInfoCacheDataProvider _btypeDataProvider = null;
        protected readonly string _connectionString;
        protected readonly int _accountId;
        protected readonly string _goodsimg;
        /// <summary>
        /// Guards the full load so it runs once per instance; it is set before the query, so a load
        /// that throws is not attempted again by later calls.
        /// </summary>
        private bool _alreadyCache = false;
        //缓存的名字，和保存的磁盘上的文件名
        private readonly string _cacheName = "bas_btype";


        public BtypeBaseInfoCache(BaseInfoCacheParam baseInfoCacheParam)
            : base(baseInfoCacheParam)
        {
            // Cache names are per CacheKey, e.g. CacheKey "db1_5" gives "db1_5_bas_btype", which
            // is lowercased before the manager lookup.
            this._cacheName = baseInfoCacheParam.CacheKey + "_bas_btype";

            _cacheBtype = _iocResolver.Resolve<ICacheManager>().GetCache(_cacheName.ToLower(), "");
            _btypeDataProvider = new BtypeBaseInfoCacheDataProvider(baseInfoCacheParam.connectionString, baseInfoCacheParam.CacheKey, baseInfoCacheParam.GoodsImg);
            _connectionString = baseInfoCacheParam.connectionString;
            _accountId = baseInfoCacheParam.AccountId;
            _goodsimg = baseInfoCacheParam.GoodsImg;
            // Must stay after the three field assignments above, because the full load reads the
            // connection string, account id and image root.
            this.CacheAllBaseInfo();
        }

        protected override void CacheAllBaseInfo()
        {
            if (false == _alreadyCache)
            {
                //非常有意义的判断，暂时，这里只在用到redis的时候才重新更新缓存
                if (RedisExts.IsUseRedisCache && _cacheBtype is RedisCoreCache)
                {
                    _alreadyCache = true;
                    //先搞个监控器
                    var watch = Stopwatch.StartNew();
                    watch.Start();
                    using (DbContext context = new DbContext(_connectionString))
                    {
                        var options = new RedisCacheOptions();

                        SqlDbParameters parameters = new SqlDbParameters();
                        parameters.Add("@AccountID", _accountId);
                        parameters.Add("@RootUrl", _goodsimg);
                        context.Select_Redis("GP_Cache_BtypeBaseInfo", _keyName, (RedisCoreCache)_cacheBtype, parameters);
                    }
                        
                        watch.Stop();
                }
            }
        }
        public override object CacheBaseInfo(string key)
        {
            // Reads one row by id through the data provider and writes it into the cache only when
            // a row came back, so an unknown id leaves the cache untouched and returns null.
            var result = _btypeDataProvider.CacheBaseInfo(key);

            if (result != null)
            {
                SetBaseInfo(_cacheBtype, key, result);
            }
            return result;
        }

        public override object GetValue(string key, string datafield)
        {
            //数据都是小写，这里的datafield强制转小写防止页面上字段大小写错误时无法获取缓存数据
            return this.GetBaseInfo(_cacheBtype, key, datafield.ToLower());
        }
        public override void ClearBaseInfo(string key)
        {
            // The removal is started without awaiting it, so the method can return before the
            // entry is gone.
            _cacheBtype.RemoveAsync(key);
        }

        public override IHashObject GetValue(string key)
        {
            return this.GetBaseInfo(_cacheBtype, key);
        }
        public override void RefreshAllCacheBaseInfo()
        {
            //非常有意义的判断，暂时，这里只在用到redis的时候才重新更新缓存
            if (RedisExts.IsUseRedisCache && _cacheBtype is RedisCoreCache)
            {
                // Same query as the full load but with no _alreadyCache guard, so it reruns on
                // every call; with a non-Redis cache nothing happens.
                using (DbContext context = new DbContext(_connectionString))
                {
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@AccountID", _accountId);
                    parameters.Add("@RootUrl", _goodsimg);
                    context.Select_Redis("GP_Cache_BtypeBaseInfo", _keyName, (RedisCoreCache)_cacheBtype, parameters);
                }
            }
        }

        public override void RefreshPartCacheBaseInfo()
        {
            using (DbContext context = new DbContext(_connectionString))
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@AccountID", _accountId);
                parameters.Add("@RootUrl", _goodsimg);
                // Unlike the full refresh, this runs for every cache type: Redis uses
                // Select_Redis, and other caches get rows through SelectAction with the base
                // SetAllBaseInfo callback and the same key field.
                if (RedisExts.IsUseRedisCache && _cacheBtype is RedisCoreCache)
                {
                    context.Select_Redis("GP_Cache_UpdateBtypeBaseInfo", _keyName, (RedisCoreCache)_cacheBtype, parameters);
                }
                else
                {
                    context.SelectAction("GP_Cache_UpdateBtypeBaseInfo", SetAllBaseInfo, _keyName, _cacheBtype, parameters);
                }
            }
        }

    }
}

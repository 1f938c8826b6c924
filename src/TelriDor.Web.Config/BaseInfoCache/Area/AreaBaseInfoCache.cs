using Galbenia.Web.Caches;
using Galbenia.Web.Script;
using System;

namespace TelriDor.Web.Config.BaseInfoCache.Area
{
    /// <summary>
    /// 地区基础信息缓存
    /// </summary>
    public class AreaBaseInfoCache : BaseInfoCache
    {
        private const string _keyName = "arid";      //键名称
        private ICache _cacheArea;                 //缓存实体
        private AreaBaseInfoCacheDataProvider _areaDataProvider;
        private bool _alreadyCache;                 //该基础信息是否已缓存

        /// <summary>
        /// 存到缓存中的键名
        /// </summary>
        private readonly string _cacheName = "bas_areatype";

        /// <summary>
        /// 构造函数
        /// </summary>
        public AreaBaseInfoCache(BaseInfoCacheParam baseInfoCacheParam)
            : base(baseInfoCacheParam)
        {
            // The tenant prefix separates regions, for example "t1_bas_areatype".
            _cacheName = baseInfoCacheParam.CacheKey + "_" + _cacheName;

            // The region name is lower-cased; use the same form to share this region.
            _cacheArea = _iocResolver.Resolve<ICacheManager>().GetCache(_cacheName.ToLower(), "", null);
            _areaDataProvider = new AreaBaseInfoCacheDataProvider(baseInfoCacheParam.connectionString);

            // The bulk load runs in the constructor, so database errors fail construction.
            CacheAllBaseInfo();
        }

        #region 接口方法

        /// <summary>
        /// 缓存全部基础信息
        /// </summary>
        protected override void CacheAllBaseInfo()
        {
            // The flag holds only for this instance.
            if (!_alreadyCache)
            {
                // The loaded rows are written to _cacheArea under their key field.
                foreach (IHashObject row in (IHashObjectList)_areaDataProvider.CacheAllBaseInfo())
                {
                    SetBaseInfo(_cacheArea, Convert.ToString(row[_keyName]), row);
                }

                //设置缓存完成标示
                _alreadyCache = true;
            }
        }

        /// <summary>
        /// 获取指定key的基础信息通过数据库进行取值并且进行缓存
        /// </summary>
        /// <param name="key">主键值</param>
        public override object CacheBaseInfo(string key)
        {
            // Always queries the database and replaces any cached value.
            var result = _areaDataProvider.CacheBaseInfo(key);
            // Missing rows return null and cache nothing.
            if (result != null)
            {
                SetBaseInfo(_cacheArea, key, result);
            }
            return result;
        }

        /// <summary>
        /// 获取通过主键ID与字段名称进行取值
        /// </summary>
        /// <param name="key">主键ID</param>
        /// <param name="datafield">字段名称</param>
        /// <returns>取得对应值</returns>
        public override object GetValue(string key, string datafield)
        {
            // Lookup is by lower-cased field name.
            return GetBaseInfo(_cacheArea, key, datafield.ToLower());
        }

        /// <summary>
        /// 进行清除某一个主键下的值
        /// </summary>
        public override void ClearBaseInfo(string key)
        {
            // Removal is not awaited; reads right after may see the old entry.
            _cacheArea.RemoveAsync(key);
        }

        /// <summary>
        /// 获取指定的键对象
        /// </summary>
        ///
        /// <param name="key">主键值</param>
        ///
        /// <returns>IHashObject</returns>
        public override IHashObject GetValue(string key)
        {
            return GetBaseInfo(_cacheArea, key);
        }

        /// <summary>
        /// 刷新缓存全部基础信息
        /// </summary>
        public override void RefreshAllCacheBaseInfo()
        {
            // Clears the flag and reloads everything into the cache.
            _alreadyCache = false;
            CacheAllBaseInfo();
        }

        /// <summary>
        /// 刷新缓存部分基础信息
        /// </summary>
        public override void RefreshPartCacheBaseInfo()
        {
            throw new NotImplementedException();
        }

        #endregion 接口方法
    }
}

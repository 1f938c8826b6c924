using Galbenia.Web.Caches;
using Galbenia.Web.Script;
using System;

namespace TelriDor.Web.Config.BaseInfoCache.Etype
{
    /// <summary>
    /// 雇员基础信息缓存
    /// </summary>
    public class EtypeBaseInfoCache : BaseInfoCache
    {
        private const string _keyName = "eid";       //键名称
        private ICache _cacheEtype;                 //缓存实体
        private EtypeBaseInfoCacheDataProvider _etypeDataProvider;
        private bool _alreadyCache;                 //该基础信息是否已缓存

        /// <summary>
        /// 存到缓存中的键名
        /// </summary>
        private readonly string _cacheName = "bas_employee";

        /// <summary>
        /// 构造函数
        /// </summary>
        public EtypeBaseInfoCache(BaseInfoCacheParam baseInfoCacheParam)
            : base(baseInfoCacheParam)
        {
            // The tenant key is prefixed so each tenant gets its own region; with CacheKey "t1"
            // this gives "t1_bas_employee".
            _cacheName = baseInfoCacheParam.CacheKey + "_" + _cacheName;

            // The region name is lower-cased, so other code reaching this region must use the same
            // lower-cased name.
            _cacheEtype = _iocResolver.Resolve<ICacheManager>().GetCache(_cacheName.ToLower(), "", null);
            _etypeDataProvider = new EtypeBaseInfoCacheDataProvider(baseInfoCacheParam.connectionString);

            // The bulk load runs inside the constructor, so a database failure makes construction
            // fail.
            CacheAllBaseInfo();
        }

        #region 接口方法

        /// <summary>
        /// 缓存全部基础信息
        /// </summary>
        protected override void CacheAllBaseInfo()
        {
            // The flag is per instance; another instance for the same tenant loads again.
            if (!_alreadyCache)
            {
                // The loaded rows are written to _cacheEtype under their key field.
                foreach (IHashObject row in (IHashObjectList)_etypeDataProvider.CacheAllBaseInfo())
                {
                    SetBaseInfo(_cacheEtype, Convert.ToString(row[_keyName]), row);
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
            // Always queries the database and overwrites any cached entry for the key.
            var result = _etypeDataProvider.CacheBaseInfo(key);
            // A key with no row returns null and caches nothing.
            if (result != null)
            {
                SetBaseInfo(_cacheEtype, key, result);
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
            // Field names are lower-cased before lookup, so casing from callers does not matter.
            return GetBaseInfo(_cacheEtype, key, datafield.ToLower());
        }

        /// <summary>
        /// 进行清除某一个主键下的值
        /// </summary>
        public override void ClearBaseInfo(string key)
        {
            // Removal is not awaited, so an immediate read may still return the old entry.
            _cacheEtype.RemoveAsync(key);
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
            return GetBaseInfo(_cacheEtype, key);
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

using Galbenia.Web.Caches;
using Galbenia.Web.Script;
using System;

namespace TelriDor.Web.Config.BaseInfoCache.Cargo
{
    /// <summary>
    /// 货物基础信息缓存
    /// </summary>
    public class CargoBaseInfoCache : BaseInfoCache
    {
        private const string _keyName = "cargoid";      //键名称
        private ICache _cacheCargo;                 //缓存实体
        private CargoBaseInfoCacheDataProvider _cargoDataProvider;
        private bool _alreadyCache;                 //该基础信息是否已缓存

        /// <summary>
        /// 存到缓存中的键名
        /// </summary>
        private readonly string _cacheName = "bas_cargotype";

        /// <summary>
        /// 构造函数
        /// </summary>
        public CargoBaseInfoCache(BaseInfoCacheParam baseInfoCacheParam)
            : base(baseInfoCacheParam)
        {
            // The tenant key prefix keeps tenants apart, for example "t1_bas_cargotype".
            _cacheName = baseInfoCacheParam.CacheKey + "_" + _cacheName;

            // The region name is lower-cased; sharing it elsewhere needs the same casing.
            _cacheCargo = _iocResolver.Resolve<ICacheManager>().GetCache(_cacheName.ToLower(), "", null);
            _cargoDataProvider = new CargoBaseInfoCacheDataProvider(baseInfoCacheParam.connectionString);

            // The first bulk load happens inside the constructor, so its failures stop
            // construction.
            CacheAllBaseInfo();
        }

        #region 接口方法

        /// <summary>
        /// 缓存全部基础信息
        /// </summary>
        protected override void CacheAllBaseInfo()
        {
            // Per-instance flag; a fresh instance loads again.
            if (!_alreadyCache)
            {
                // The bulk result is written to _cacheCargo under its key field.
                foreach (IHashObject row in (IHashObjectList)_cargoDataProvider.CacheAllBaseInfo())
                {
                    SetBaseInfo(_cacheCargo, Convert.ToString(row[_keyName]), row);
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
            // Always reads from the database and overwrites the cached entry.
            var result = _cargoDataProvider.CacheBaseInfo(key);
            // No row means null is returned and nothing is cached.
            if (result != null)
            {
                SetBaseInfo(_cacheCargo, key, result);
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
            // Field names are compared in lower case.
            return GetBaseInfo(_cacheCargo, key, datafield.ToLower());
        }

        /// <summary>
        /// 进行清除某一个主键下的值
        /// </summary>
        public override void ClearBaseInfo(string key)
        {
            // Not awaited, so the old entry may still be read briefly.
            _cacheCargo.RemoveAsync(key);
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
            return GetBaseInfo(_cacheCargo, key);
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

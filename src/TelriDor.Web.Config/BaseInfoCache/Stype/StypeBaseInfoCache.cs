/*
 * Keeps process base info in a named cache and fills it from StypeBaseInfoCacheDataProvider. The
 * constructor builds the cache name, resolves the cache from the cache manager and loads every row
 * at once. After that, single rows can be reloaded by key, read whole or by field, removed, or all
 * reloaded. A flag records that the bulk load has finished, so repeated CacheAllBaseInfo calls
 * skip the database.
 */
using Galbenia.Web.Caches;
using Galbenia.Web.Script;
using System;

namespace TelriDor.Web.Config.BaseInfoCache.Stype
{
    /// <summary>
    /// 工序基础信息缓存
    /// </summary>
    public class StypeBaseInfoCache : BaseInfoCache
    {
        /// <summary>
        /// Each bulk-loaded row is stored under the value of this field.
        /// </summary>
        private const string _keyName = "sid";       //键名称
        private ICache _cacheStype;                 //缓存实体
        private StypeBaseInfoCacheDataProvider _stypeDataProvider;
        /// <summary>
        /// This flag is set only after every row has been stored, so a load that throws part way
        /// leaves it false and the next call loads again.
        /// </summary>
        private bool _alreadyCache;                 //该基础信息是否已缓存

        /// <summary>
        /// 存到缓存中的键名
        /// </summary>
        private readonly string _cacheName = "bas_stype";

        /// <summary>
        /// 构造函数
        /// </summary>
        public StypeBaseInfoCache(BaseInfoCacheParam baseInfoCacheParam)
            : base(baseInfoCacheParam)
        {
            // The field initializer runs before this constructor body, so a CacheKey of "abc"
            // gives "abc_bas_stype". That name is lowercased on the next line before the cache is
            // fetched.
            _cacheName = baseInfoCacheParam.CacheKey + "_" + _cacheName;

            _cacheStype = _iocResolver.Resolve<ICacheManager>().GetCache(_cacheName.ToLower(), "", null);
            _stypeDataProvider = new StypeBaseInfoCacheDataProvider(baseInfoCacheParam.connectionString);

            // Constructing the object therefore queries the database, and any exception from the
            // load escapes the constructor.
            CacheAllBaseInfo();
        }

        #region 接口方法

        /// <summary>
        /// 缓存全部基础信息
        /// </summary>
        protected override void CacheAllBaseInfo()
        {
            if (!_alreadyCache)
            {
                // The returned rows are stored in _cacheStype by key.
                var rows = (IHashObjectList)_stypeDataProvider.CacheAllBaseInfo();
                foreach (var row in rows)
                {
                    // A row whose sid is null makes ToString throw, which ends the load. Rows that
                    // share an sid are written one after another under the same key.
                    SetBaseInfo(_cacheStype, row[_keyName].ToString(), row);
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
            var result = _stypeDataProvider.CacheBaseInfo(key);
            // A key with no matching row gives null, which is returned but not written to the
            // cache.
            if (result != null)
            {
                SetBaseInfo(_cacheStype, key, result);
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
            // Field names are lowercased, so "Name" is looked up as "name".
            return GetBaseInfo(_cacheStype, key, datafield.ToLower());
        }

        /// <summary>
        /// 进行清除某一个主键下的值
        /// </summary>
        public override void ClearBaseInfo(string key)
        {
            _cacheStype.RemoveAsync(key);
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
            return GetBaseInfo(_cacheStype, key);
        }

        /// <summary>
        /// 刷新缓存全部基础信息
        /// </summary>
        public override void RefreshAllCacheBaseInfo()
        {
            // Reloads every time it is called.
            _alreadyCache = false;
            // Without resetting the flag first, the guard in CacheAllBaseInfo would skip the load.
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

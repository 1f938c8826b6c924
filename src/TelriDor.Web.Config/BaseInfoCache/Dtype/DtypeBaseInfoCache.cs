using Galbenia.Web.Caches;
using Galbenia.Web.Script;
using System;

namespace TelriDor.Web.Config.BaseInfoCache.Dtype
{
    /// <summary>
    /// 部门基础信息缓存
    /// </summary>
    public class DtypeBaseInfoCache : BaseInfoCache
    {
        private const string _keyName = "did";      //键名称
        private ICache _cacheDtype;                 //缓存实体
        private DtypeBaseInfoCacheDataProvider _dtypeDataProvider;
        private bool _alreadyCache;                 //该基础信息是否已缓存

        /// <summary>
        /// 存到缓存中的键名
        /// </summary>
        private readonly string _cacheName = "bas_department";

        /// <summary>
        /// 构造函数
        /// </summary>
        public DtypeBaseInfoCache(BaseInfoCacheParam baseInfoCacheParam)
            : base(baseInfoCacheParam)
        {
            // The tenant key is prefixed so each tenant gets its own cache region; with CacheKey
            // "t1" the name becomes "t1_bas_department", lower-cased on the next line.
            _cacheName = baseInfoCacheParam.CacheKey + "_" + _cacheName;

            // The region name is lower-cased here, so any other code that opens this region must
            // lower-case the same name to reach it.
            _cacheDtype = _iocResolver.Resolve<ICacheManager>().GetCache(_cacheName.ToLower(), "", null);
            _dtypeDataProvider = new DtypeBaseInfoCacheDataProvider(baseInfoCacheParam.connectionString);

            // Runs the bulk load once while the object is built, so a database failure here makes
            // the constructor throw.
            CacheAllBaseInfo();
        }

        #region 接口方法

        /// <summary>
        /// 缓存全部基础信息
        /// </summary>
        protected override void CacheAllBaseInfo()
        {
            // The flag only guards this instance; a newly built cache for the same tenant loads
            // everything again.
            if (!_alreadyCache)
            {
                // The loaded rows are written to _cacheDtype under their key field.
                foreach (IHashObject row in (IHashObjectList)_dtypeDataProvider.CacheAllBaseInfo())
                {
                    SetBaseInfo(_cacheDtype, Convert.ToString(row[_keyName]), row);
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
            // Always goes to the database, even when the key is already cached, and overwrites the
            // cached entry.
            var result = _dtypeDataProvider.CacheBaseInfo(key);
            // A key with no matching row leaves the cache untouched and returns null.
            if (result != null)
            {
                SetBaseInfo(_cacheDtype, key, result);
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
            // Field names are matched in lower case, so callers may pass any casing.
            return GetBaseInfo(_cacheDtype, key, datafield.ToLower());
        }

        /// <summary>
        /// 进行清除某一个主键下的值
        /// </summary>
        public override void ClearBaseInfo(string key)
        {
            // Removal is started but not awaited; a read right after may still see the old entry.
            _cacheDtype.RemoveAsync(key);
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
            return GetBaseInfo(_cacheDtype, key);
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

/*
 * Holds the fixed settings that pair each cached base table name with its primary key column. It
 * also holds the single rule that turns a table name into the registration name of its cache
 * handler. Registration and lookup both use that rule, so their names agree only when both go
 * through it.
 */
using TelriDor.Web.Models.BaseInfoCache;
using JalviTec.Standard.Extensions;

namespace TelriDor.Web.Config.BaseInfoCache
{
    public static class BaseInfoCacheCollection
    {
        /// <summary>
        /// 格式化缓存类型名称
        /// </summary>
        /// <param name="typeName"></param>
        /// <returns></returns>
        public static string CreateCacheTypeName(string typeName)
        {
            return (typeName + "CacheHandler").ToLowerTrim();
        }


        /// <summary>
        /// 获取品种名称
        /// </summary>
        public static BaseCacheConfig PtypeConfig
        {
            get
            {
                // Each read builds a new instance, so a change a caller makes to the returned
                // config does not carry over to later reads.
                return new BaseCacheConfig()
                {
                    PrimaryKey = "pid",
                    Name = "bas_ptype"
                };
            }
        }


        /// <summary>
        /// 获取通用字典
        /// </summary>
        public static BaseCacheConfig BtypeConfig
        {
            get
            {
                return new BaseCacheConfig()
                {
                    PrimaryKey = "bid",
                    Name = "bas_btype"
                };
            }
        }



    }
}

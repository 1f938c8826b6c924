using System;
using System.Threading.Tasks;

namespace Galbenia.Web.Caches
{
    /// <summary>
    /// 命名缓存: 按键存取对象(内存或 Redis 实现, 由缓存管理器按名称给出)
    /// </summary>
    public interface ICache
    {
        /// <summary>
        /// 缓存名称
        /// </summary>
        string Name { get; }

        /// <summary>
        /// 取键对应的值; 没有时调用 factory 取得、存入并返回
        /// </summary>
        object Get(string key, Func<object> factory);

        /// <summary>
        /// 取键对应的值; 没有时为 null
        /// </summary>
        object Get(string key);

        /// <summary>
        /// 取键对应的值; 没有时为 null
        /// </summary>
        object GetOrDefault(string key);

        /// <summary>
        /// 存入键值; slidingExpireTime 为空时不过期
        /// </summary>
        void Set(string key, object value, TimeSpan? slidingExpireTime = null);

        void Remove(string key);

        Task RemoveAsync(string key);

        /// <summary>
        /// 清除此缓存的全部键
        /// </summary>
        void Clear();
    }
}

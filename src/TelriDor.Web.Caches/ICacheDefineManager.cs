/*
 * Contract for reading and evicting server caches by name. Data can be fetched for a user context,
 * optionally at an explicit level, or from raw database, company, tenant and user identifiers, and
 * typed through GetData<T>. Keys can be found, listed, removed per user, tenant and company or by
 * exact key, or cleared for a whole cache.
 */
using TelriDor.Runtime.Session;
using System.Collections.Generic;

namespace TelriDor.Web.Caches
{
    public interface ICacheDefineManager
    {
        CacheDataResult GetData(string cacheName, IUserContext userContext, ServerCacheLevel level);

        CacheDataResult GetData(string cacheName, string dbname,long compnayID,int tenantID,int userID);

        CacheDataResult GetData(string cacheName, IUserContext userContext);
        CacheDataResult<T> GetData<T>(string cacheName, IUserContext userContext)where T : class, new();

        /// <summary>
        /// 根据查找key supportRealtimeChangeCache在创建的时候就去确定 剩下的用户id 以及租户ID是可选的 但是支持实时更新缓存的 可选参数一定要传进来
        /// </summary>
        /// <param name="cacheName">缓存名称，一定要传入</param>
        /// <param name="userid">表示一个用户ID的缓存名称，可选</param>
        /// <returns></returns>
        IList<string> FindKey(string cacheName, int userid = -1, int tenantId = -1, long companyId = -1);

        IList<string> GetAllCachKey();

        void Remove(string cacheName, int userid, int tenantId, long companyId);

        void Remove(string cacheName, string cacheKey);

        /// <summary>
        /// Unlike the other Remove overload, this one takes no user id and works on tenant and
        /// company alone.
        /// </summary>
        void RemoveMatchAllKey(string cacheName, int tenantId, long companyId);

        void Clear(string cacheName);
    }
}

/*
 * Declares the client cache contracts: a manager that takes version notifications and returns
 * cache data for a user, either all of it or only the given keys, and a filter that converts a
 * cache result for a named client.
 */
using Galbenia;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.Runtime.Session;
using System;
using System.Collections.Concurrent;
using System.Web.SessionState;

namespace TelriDor.Web.Caches
{
    /// <summary>
    /// 为客户端缓存提供相关服务
    /// </summary>
    public interface IClientCacheManager
    {
        void RealTimeNotify(CacheVersionNotification data);

        void RealTimeNotify(IUserIdentifier userIdentifier, string key);

        ClentCacheResultInfo GetData(IUserContext userIdentifier);

        ClentCacheResultInfo GetData(IUserContext userIdentifier, string[] clientCacheKey);
    }

    public interface IClientCacheFilter
    {
        CacheDataResult Convert(CacheDataResult result);

        string ClientName();
    }
}

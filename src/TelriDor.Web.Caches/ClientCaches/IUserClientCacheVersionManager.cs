/*
 * Contract for tracking client cache versions per user: recording a cache's last change time,
 * reporting which named caches changed for a session and user, removing one entry, updating
 * entries by name to a new time, and clearing everything.
 */
using Galbenia.Web.Script;
using System;
using System.Collections.Concurrent;
using System.Web;
using System.Web.SessionState;

namespace TelriDor.Web.Caches.ClientCaches
{
    public interface IUserClientCacheVersionManager
    {
        IHashObject GetClientChangeItems(string[] clientCacheName, HttpSessionState session, IUserIdentifier userIdentifier);

        void AddOrUpdateVersion(string cacheName, IUserIdentifier useridentifier, DateTime lastDateTime);

        void Remove(string clientCacheName, IUserIdentifier userIdentifier);

        void UpdateStartsWithName(string clientCacheName, DateTime now);

        void Clear();
    }
}

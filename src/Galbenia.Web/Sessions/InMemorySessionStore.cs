/*
 * Keeps sessions in process memory. The store maps each session key to one InMemorySession, and
 * each session holds byte arrays in a dictionary. Loading and committing complete at once because
 * nothing is persisted.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Session;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Galbenia.Web.Sessions
{
    public class InMemorySessionStore : ISessionStore
    {
        private readonly ConcurrentDictionary<string, ISession> _sessions = new();

        public ISession Create(string sessionKey, TimeSpan idleTimeout, TimeSpan ioTimeout, Func<bool> tryEstablishSession, bool isNewSessionKey)
        {
            var session = new InMemorySession(sessionKey);
            // GetOrAdd keeps the first session stored under a key and returns it, so a repeated
            // key gives the session held in the dictionary.
            return _sessions.GetOrAdd(sessionKey, session);
        }
    }
    public class InMemorySession : ISession
    {
        private readonly string _sessionKey;
        /// <summary>
        /// Set overwrites an existing key, Remove of an absent key does nothing, and TryGetValue
        /// returns false with a null value when the key is absent.
        /// </summary>
        private readonly Dictionary<string, byte[]> _store = new();

        public InMemorySession(string sessionKey)
        {
            _sessionKey = sessionKey;
        }

        public string Id => _sessionKey;
        /// <summary>
        /// Always reports available, since there is no load step that could fail.
        /// </summary>
        public bool IsAvailable => true;
        public IEnumerable<string> Keys => _store.Keys;

        public void Clear() => _store.Clear();
        public Task CommitAsync(CancellationToken cancellationToken = default) => Task.CompletedTask;
        public Task LoadAsync(CancellationToken cancellationToken = default) => Task.CompletedTask;
        public void Remove(string key) => _store.Remove(key);
        public void Set(string key, byte[] value) => _store[key] = value;
        public bool TryGetValue(string key, out byte[] value) => _store.TryGetValue(key, out value);
    }
}

/*
 * Wraps an ASP.NET Core session as the classic session. A set writes the value as JSON bytes into
 * the session and also keeps the original object in a static in-process map, keyed by session ID
 * and then by name. A read first checks the session, so a name missing there reads null even if
 * the map still holds it. It then prefers the kept object and falls back to parsing the JSON. The
 * static map is shared by all requests and shrinks only through Remove, Clear and Abandon.
 */
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace System.Web.SessionState
{
    /// <summary>
    /// 旧版 ASP.NET 的会话，包装 ASP.NET Core 的会话。值以 JSON 存入会话（与 ISessionExts.SetValue 相同），
    /// 同时在本进程内保留原对象，所以读回的是存入时的类型；只有 JSON 时读回 JSON 的值（字符串、数字、数组、对象）。
    /// </summary>
    public class HttpSessionState
    {
        /// <summary>
        /// The outer key is the session ID and the inner key is the value's name.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ConcurrentDictionary<string, object>> values = new ConcurrentDictionary<string, ConcurrentDictionary<string, object>>();

        public HttpSessionState(ISession session)
        {
            Inner = session;
        }

        /// <summary>
        /// ASP.NET Core 的会话
        /// </summary>
        public ISession Inner { get; private set; }

        public string SessionID => Inner.Id;

        /// <summary>
        /// Counts the session's keys, not the objects kept in process.
        /// </summary>
        public int Count => Inner.Keys.Count();

        /// <summary>
        /// GetOrAdd creates a session's inner map the first time that ID is used.
        /// </summary>
        private ConcurrentDictionary<string, object> Objects => values.GetOrAdd(Inner.Id, id => new ConcurrentDictionary<string, object>());

        public object this[string name]
        {
            get
            {
                // The session is authoritative: a name absent from it reads null whatever the
                // object map holds.
                if (name == null || !Inner.TryGetValue(name, out byte[] bytes)) return null;
                if (Objects.TryGetValue(name, out object value)) return value;
                JToken token = JToken.Parse(Encoding.UTF8.GetString(bytes));
                // Scalar JSON is unwrapped into a CLR value, so the stored text 5 reads back as a
                // long 5. Arrays and objects come back as JToken.
                return token is JValue jValue ? jValue.Value : token;
            }
            set
            {
                // A null value is stored as the JSON text null and reads back as null.
                Inner.Set(name, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)));
                Objects[name] = value;
            }
        }

        public void Remove(string name)
        {
            Inner.Remove(name);
            Objects.TryRemove(name, out object value);
        }

        public void Clear()
        {
            Inner.Clear();
            // Drops every kept object for this session ID, not just the session's keys.
            values.TryRemove(Inner.Id, out ConcurrentDictionary<string, object> objects);
        }

        /// <summary>
        /// 会话中各值的名称
        /// </summary>
        public Collections.Generic.IEnumerable<string> Contents => Inner.Keys.ToList();

        /// <summary>
        /// 结束会话：丢弃会话中的所有值（ASP.NET Core 的会话 ID 不变，下一请求从空会话开始）
        /// </summary>
        public void Abandon()
        {
            Clear();
        }
    }
}

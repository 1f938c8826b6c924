/*
 * Reads and writes JSON values in the current request's ASP.NET Core session. It returns defaults
 * or does nothing when no usable session exists.
 */
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using System;
using System.Text;

namespace Ac.Core.Session
{
    /// <summary>
    /// 当前请求会话的读写。值以 JSON 存入 ASP.NET Core 会话，读出时还原为要求的类型；
    /// 不在请求中或会话未启用时读出默认值，写入不做任何事。
    /// </summary>
    public static class SessionTools
    {
        /// <summary>
        /// A separately created HttpContextAccessor shares the framework's async-local context, so
        /// it sees the request only when the host populates that context.
        /// </summary>
        private static readonly IHttpContextAccessor accessor = new HttpContextAccessor();

        private static ISession Session
        {
            get
            {
                var context = accessor.HttpContext;
                // Checking for ISessionFeature avoids the exception that HttpContext.Session
                // throws when the session middleware is not configured.
                if (context == null || context.Features.Get<Microsoft.AspNetCore.Http.Features.ISessionFeature>() == null)
                    return null;
                return context.Session;
            }
        }

        public static T GetValue<T>(string key)
        {
            var session = Session;
            if (session == null || !session.TryGetValue(key, out byte[] bytes))
                return default(T);
            // The stored UTF-8 JSON is deserialized into T, so a value written as one type can be
            // read as any compatible type.
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(bytes));
        }

        public static void SetValue(string key, object value)
        {
            // A null value is stored as JSON null and reads back as default.
            Session?.Set(key, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)));
        }

        public static void Remove(string key)
        {
            Session?.Remove(key);
        }
    }
}

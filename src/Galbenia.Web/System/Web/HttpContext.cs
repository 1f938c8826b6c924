/*
 * Wraps an ASP.NET Core HttpContext for old System.Web-style code. Request, Response, Session and
 * Server build a new wrapper on every read, and Current builds a new HttpContext from
 * HttpContextHelper.Current each time, so nothing stored on one wrapper is seen through the next.
 * Session checks ISessionFeature first, because reading Inner.Session throws when sessions are not
 * configured. Cache is created per wrapper, but its entries are shared process-wide, and implicit
 * conversions turn either context into the other.
 */
using System.Collections.Generic;
using System.Web.SessionState;
using Galbenia.Web;
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Http.Features;

namespace System.Web
{
    /// <summary>
    /// 旧版 ASP.NET 的 HttpContext，包装 ASP.NET Core 的当前请求
    /// </summary>
    public class HttpContext
    {
        public HttpContext(Microsoft.AspNetCore.Http.HttpContext context)
        {
            Inner = context;
        }

        /// <summary>
        /// ASP.NET Core 的请求上下文
        /// </summary>
        public Microsoft.AspNetCore.Http.HttpContext Inner { get; private set; }

        /// <summary>
        /// 当前请求，不在请求中时为 null
        /// </summary>
        public static HttpContext Current => HttpContextHelper.Current == null ? null : new HttpContext(HttpContextHelper.Current);

        public HttpRequest Request => new HttpRequest(Inner.Request);

        public HttpResponse Response => new HttpResponse(Inner.Response);

        /// <summary>
        /// 未启用会话时为 null
        /// </summary>
        public HttpSessionState Session => Inner.Features.Get<ISessionFeature>()?.Session == null ? null : new HttpSessionState(Inner.Session);

        public HttpServerUtility Server => new HttpServerUtility();

        /// <summary>
        /// 请求处理中未处理的异常
        /// </summary>
        public Exception Error => Inner.Features.Get<IExceptionHandlerFeature>()?.Error;

        /// <summary>
        /// The same dictionary as Inner.Items, not a copy, so entries set here are visible to Core
        /// code in the same request.
        /// </summary>
        public IDictionary<object, object> Items => Inner.Items;

        /// <summary>
        /// 应用缓存
        /// </summary>
        public Caching.Cache Cache { get; } = new Caching.Cache();

        /// <summary>
        /// Null stays null, so a missing Core context gives no wrapper rather than one around null.
        /// </summary>
        public static implicit operator HttpContext(Microsoft.AspNetCore.Http.HttpContext context)
        {
            return context == null ? null : new HttpContext(context);
        }

        public static implicit operator Microsoft.AspNetCore.Http.HttpContext(HttpContext context)
        {
            return context?.Inner;
        }
    }
}

/*
 * Looks cookies up by name in the request's cookies; each lookup makes a new HttpCookie, so
 * changing one does not affect later lookups.
 */
using Microsoft.AspNetCore.Http;

namespace System.Web
{
    /// <summary>
    /// 请求的 Cookie，按名称取，没有时为 null
    /// </summary>
    public class HttpCookieCollection
    {
        private readonly IRequestCookieCollection cookies;

        public HttpCookieCollection(IRequestCookieCollection cookies)
        {
            this.cookies = cookies;
        }

        public HttpCookie this[string name] => cookies.TryGetValue(name, out string value) ? new HttpCookie(name, value) : null;
    }
}

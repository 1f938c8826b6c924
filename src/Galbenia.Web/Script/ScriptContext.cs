using System;
using System.Collections.Generic;
using Galbenia.Web.Common;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// The state of one page request: the HTTP context, the page it names, and the values the
    /// page's controller puts in (this["Name"]) for the page to show.
    /// </summary>
    public class ScriptContext : IDisposable
    {
        private readonly HashObject items = new HashObject();
        private PageInfo pageInfo;

        public ScriptContext(IWebHostEnvironment env)
        {
            this.Environment = env;
        }

        public IWebHostEnvironment Environment { get; private set; }

        public HttpContext HttpContext { get; set; }

        public HttpRequest Request
        {
            get { return this.HttpContext?.Request; }
        }

        public HttpResponse Response
        {
            get { return this.HttpContext?.Response; }
        }

        /// <summary>
        /// The request's session; null when the host keeps none.
        /// </summary>
        public ISession Session
        {
            get { return this.HttpContext?.Features.Get<Microsoft.AspNetCore.Http.Features.ISessionFeature>()?.Session; }
        }

        /// <summary>
        /// The page's values, in the order they were set.
        /// </summary>
        public IHashObject Items
        {
            get { return this.items; }
        }

        /// <summary>
        /// A value the controller put in for the page; null when it put none.
        /// </summary>
        public object this[string name]
        {
            get { return this.items[name]; }
            set { this.items[name] = value; }
        }

        public void Add(string name, object value)
        {
            this.items[name] = value;
        }

        public bool ContainsKey(string name)
        {
            return this.items.ContainsKey(name);
        }

        public void Remove(string name)
        {
            this.items.Remove(name);
        }

        /// <summary>
        /// The values sent to the browser (Controller.AddClientContext with isClientContext).
        /// </summary>
        public IHashObject ClientContext { get; } = new HashObject();

        public PageInfo PageInfo
        {
            get { return this.pageInfo ?? (this.pageInfo = new PageInfo(this.Request.Path.Value)); }
        }

        /// <summary>
        /// A partial refresh of the page (the page's script asks for it with the header
        /// "X-GspxAsync: true" or "__Async=1" in the query string).
        /// </summary>
        public bool IsAsyncRequest
        {
            get
            {
                var request = this.Request;
                return request != null && (request.Headers["X-GspxAsync"] == "true" || request.Query["__Async"] == "1");
            }
        }

        /// <summary>
        /// The posted form values of the request, if any.
        /// </summary>
        public IHashObject RequestParams
        {
            get
            {
                var request = this.Request;
                if (request == null || !request.HasFormContentType)
                    return null;
                var result = new HashObject();
                foreach (var pair in request.Form)
                    result[pair.Key] = pair.Value.ToString();
                return result;
            }
        }

        public bool ServerResolve { get; set; }

        /// <summary>
        /// The context belongs to a web request.
        /// </summary>
        public bool IsWeb
        {
            get { return this.HttpContext != null; }
        }

        /// <summary>
        /// What tells apart the configurations of one page opened for different uses: the
        /// request's "__Postfix" value, or "".
        /// </summary>
        public string GetPostfix()
        {
            return this.Request?.Query["__Postfix"].ToString() ?? string.Empty;
        }

        /// <summary>
        /// Local page files are read before the embedded ones in the development environment.
        /// </summary>
        public bool IsDebuggingEnabled
        {
            get { return this.Environment != null && this.Environment.EnvironmentName == "Development"; }
        }

        /// <summary>
        /// "~/x" becomes "x" under the application's root path; other addresses stay as they are.
        /// </summary>
        public string ConvertUrl(string url)
        {
            if (url != null && url.StartsWith("~/"))
                return WebUtils.AppRootPath + url.Substring(2);
            return url;
        }

        public void Dispose()
        {
            this.items.Clear();
            this.ClientContext.Clear();
            this.HttpContext = null;
        }
    }
}

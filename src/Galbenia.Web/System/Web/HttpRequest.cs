/*
 * Presents an ASP.NET Core request through the members of the classic System.Web request, so older
 * page code can read URL parts, query, form, cookies, headers and connection data unchanged. Every
 * property reads the wrapped request at the moment it is asked. The collections (QueryString,
 * Form, ServerVariables, Params, Files) are built anew on each call, so edits to a returned
 * collection are seen nowhere else and repeated reads rebuild them. PathInfo and
 * CurrentExecutionFilePathExtension both rely on FilePathLength to find where the file-name
 * segment of the path ends.
 */
using System.Collections.Specialized;
using System.IO;
using Galbenia.Web;
using Microsoft.AspNetCore.Http.Extensions;

namespace System.Web
{
    /// <summary>
    /// 旧版 ASP.NET 的 HttpRequest，包装 ASP.NET Core 的请求
    /// </summary>
    public class HttpRequest
    {
        private readonly Microsoft.AspNetCore.Http.HttpRequest request;

        public HttpRequest(Microsoft.AspNetCore.Http.HttpRequest request)
        {
            this.request = request;
        }

        /// <summary>
        /// A null ContentLength, where the header is absent and no length is known, reads as 0.
        /// </summary>
        public int ContentLength => (int)(request.ContentLength ?? 0);

        public Microsoft.AspNetCore.Http.IQueryCollection Query => request.Query;

        public Microsoft.AspNetCore.Http.IHeaderDictionary Headers => request.Headers;

        public string HttpMethod => request.Method;

        /// <summary>
        /// GetDisplayUrl joins scheme, host, path base, path and query into one absolute string,
        /// which is then parsed as a Uri.
        /// </summary>
        public Uri Url => new Uri(request.GetDisplayUrl());

        /// <summary>
        /// The query keeps its leading "?": PathBase /app, Path /a/P.gspx and QueryString ?x=1 give
        /// /app/a/P.gspx?x=1.
        /// </summary>
        public string RawUrl => request.PathBase + request.Path + request.QueryString;

        public string Path => request.PathBase + request.Path;

        /// <summary>
        /// 应用的虚拟根路径（PathBase），没有时为 /
        /// </summary>
        public string ApplicationPath => request.PathBase.HasValue ? request.PathBase.Value : "/";

        /// <summary>
        /// 路径中文件名（第一个带扩展名的段）之后的部分，如 /a/Page.gspx.ajax/Save 的 /Save
        /// </summary>
        public string PathInfo
        {
            get
            {
                // Traced for /a/Page.gspx.ajax/Save: FilePathLength returns 17, the index of the
                // slash after "Page.gspx.ajax", so Substring gives /Save. A path with no dotted
                // segment gives an empty string.
                string path = request.Path.Value ?? "";
                int file = FilePathLength(path);
                return path.Substring(file);
            }
        }

        /// <summary>
        /// 文件名的扩展名，如 .ajax；没有时为空串
        /// </summary>
        public string CurrentExecutionFilePathExtension
        {
            get
            {
                string path = request.Path.Value ?? "";
                // Only the part up to the end of the file name is passed, and GetExtension takes
                // the last dot, so /a/Page.gspx.ajax/Save gives .ajax.
                return System.IO.Path.GetExtension(path.Substring(0, FilePathLength(path)));
            }
        }

        public NameValueCollection QueryString
        {
            get
            {
                var values = new NameValueCollection();
                // A repeated key becomes one entry. StringValues.ToString joins its values with
                // commas, so ?a=1&a=2 gives a = "1,2".
                foreach (var pair in request.Query) values.Add(pair.Key, pair.Value.ToString());
                return values;
            }
        }

        public NameValueCollection Form
        {
            get
            {
                var values = new NameValueCollection();
                // Reading request.Form on a request without a form content type throws, so such
                // requests get an empty collection instead.
                if (!request.HasFormContentType) return values;
                foreach (var pair in request.Form) values.Add(pair.Key, pair.Value.ToString());
                return values;
            }
        }

        /// <summary>
        /// Each read wraps the request cookies in a new HttpCookieCollection.
        /// </summary>
        public HttpCookieCollection Cookies => new HttpCookieCollection(request.Cookies);

        public Uri UrlReferrer
        {
            get
            {
                string referrer = request.Headers["Referer"];
                // A missing, relative or malformed Referer header gives null rather than an
                // exception.
                return Uri.TryCreate(referrer, UriKind.Absolute, out Uri uri) ? uri : null;
            }
        }

        public string UserHostAddress => request.HttpContext.Connection.RemoteIpAddress?.ToString();

        /// <summary>
        /// No name lookup is done. This returns the same address text as UserHostAddress, or null
        /// when the remote address is unknown.
        /// </summary>
        public string UserHostName => UserHostAddress;

        /// <summary>
        /// 服务器变量: 请求头以 HTTP_ 加大写名(横线改下划线), 以及 REMOTE_ADDR、REMOTE_PORT、LOCAL_ADDR、SERVER_NAME、SERVER_PORT、REQUEST_METHOD、URL、QUERY_STRING、HTTPS
        /// </summary>
        public NameValueCollection ServerVariables
        {
            get
            {
                var variables = new NameValueCollection();
                foreach (var header in request.Headers)
                {
                    // Header names are normalised, so Accept-Language becomes
                    // HTTP_ACCEPT_LANGUAGE. The indexer replaces rather than appends, so when two
                    // header names normalise alike, the later one wins.
                    variables["HTTP_" + header.Key.ToUpperInvariant().Replace('-', '_')] = header.Value.ToString();
                }
                var connection = request.HttpContext.Connection;
                variables["REMOTE_ADDR"] = connection.RemoteIpAddress?.ToString();
                variables["REMOTE_PORT"] = connection.RemotePort.ToString();
                variables["LOCAL_ADDR"] = connection.LocalIpAddress?.ToString();
                variables["SERVER_NAME"] = request.Host.Host;
                // The Host header's port is used when it has one. Otherwise the connection's local
                // port is used, so a Host without a port on local port 443 gives "443".
                variables["SERVER_PORT"] = (request.Host.Port ?? connection.LocalPort).ToString();
                variables["REQUEST_METHOD"] = request.Method;
                variables["URL"] = Path;
                // QueryString.Value includes the "?", which is trimmed off, so ?a=1 gives a=1. A
                // request with no query gives an empty string.
                variables["QUERY_STRING"] = request.QueryString.HasValue ? request.QueryString.Value.TrimStart('?') : string.Empty;
                variables["HTTPS"] = request.IsHttps ? "on" : "off";
                return variables;
            }
        }

        public string UserAgent => request.Headers["User-Agent"];

        /// <summary>
        /// 网站根目录，以目录分隔符结尾
        /// </summary>
        public string PhysicalApplicationPath => HttpContextHelper.ContentRootPath;

        /// <summary>
        /// This is the live request body stream itself. It is not rewound here, so what one reader
        /// consumes is gone for the next.
        /// </summary>
        public Stream InputStream => request.Body;

        /// <summary>
        /// 依次取查询串、表单、Cookie 中的值
        /// </summary>
        public string this[string key] => QueryString[key] ?? Form[key] ?? request.Cookies[key];

        /// <summary>
        /// Walks the path one "/"-led segment at a time and returns the index just past the first
        /// segment that contains a dot, which is where the file name ends. When no segment has a
        /// dot it returns the full length, and an empty path gives 0. The search for the next slash
        /// starts at start + 1 so that the slash at start is skipped.
        /// </summary>
        private static int FilePathLength(string path)
        {
            int start = 0;
            while (start < path.Length)
            {
                int end = path.IndexOf('/', start + 1);
                if (end < 0) end = path.Length;
                // The tested range [start, end) covers the segment's leading slash and its name.
                if (path.IndexOf('.', start, end - start) >= 0) return end;
                start = end;
            }
            return path.Length;
        }

        /// <summary>
        /// 查询串、表单、Cookie、服务器变量的合集, 依此顺序
        /// </summary>
        public NameValueCollection Params
        {
            get
            {
                // NameValueCollection.Add appends to an existing key rather than replacing it. A
                // name found in both query and form therefore reads back through the indexer as
                // both values, comma-joined, in query, form, cookie, server-variable order.
                var values = new NameValueCollection(QueryString);
                values.Add(Form);
                foreach (var pair in request.Cookies) values.Add(pair.Key, pair.Value);
                values.Add(ServerVariables);
                return values;
            }
        }

        public string ContentType => request.ContentType;

        /// <summary>
        /// 表单上传的文件, 依上传顺序 (非表单请求时为空)
        /// </summary>
        public HttpPostedFile[] Files => request.HasFormContentType ? System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(request.Form.Files, f => new HttpPostedFile(f))) : new HttpPostedFile[0];
    }
}

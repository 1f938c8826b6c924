/*
 * Presents an ASP.NET Core response through the classic System.Web response API. The wrapper keeps
 * no state of its own: Charset, Buffer and the ended flag live in HttpContext.Items under fixed
 * keys, so a fresh wrapper for the same request sees them. End sets the ended flag and then
 * throws, after which Write and AddHeader do nothing, so code that catches the exception adds no
 * more output. Async framework calls are waited on synchronously, so synchronous page code can
 * drive the response.
 */
using System.IO;
using System.Text;
using System.Threading;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;

namespace System.Web
{
    /// <summary>
    /// 旧版 ASP.NET 的 HttpResponse，包装 ASP.NET Core 的响应
    /// </summary>
    public class HttpResponse
    {
        private readonly Microsoft.AspNetCore.Http.HttpResponse response;

        public HttpResponse(Microsoft.AspNetCore.Http.HttpResponse response)
        {
            this.response = response;
        }

        /// <summary>
        /// A null wrapper converts to null instead of throwing.
        /// </summary>
        public static implicit operator Microsoft.AspNetCore.Http.HttpResponse(HttpResponse response) => response?.response;

        public int StatusCode
        {
            get => response.StatusCode;
            set => response.StatusCode = value;
        }

        /// <summary>
        /// 内容类型；设置了 Charset 时带上 "; charset=..."
        /// </summary>
        public string ContentType
        {
            get => response.ContentType;
            // The charset is added only when Charset is set, the value is not null and the value
            // does not already name a charset. With Charset "utf-8", setting "text/html" stores
            // "text/html; charset=utf-8". Setting Charset afterwards does not rewrite a
            // ContentType already set, so Charset must be set first.
            set => response.ContentType = Charset == null || value == null || value.Contains("charset") ? value : value + "; charset=" + Charset;
        }

        /// <summary>
        /// 输出的字符集，随请求保存（每次取 Response 都是新的包装）
        /// </summary>
        public string Charset
        {
            get => response.HttpContext.Items["System.Web.HttpResponse.Charset"] as string;
            set => response.HttpContext.Items["System.Web.HttpResponse.Charset"] = value;
        }

        /// <summary>
        /// 输出的编码，即 Charset
        /// </summary>
        public Encoding ContentEncoding
        {
            // With no stored Charset the answer is UTF-8. A stored name is resolved on every read
            // by Encoding.GetEncoding, which throws for a name it does not know.
            get => Charset == null ? Encoding.UTF8 : Encoding.GetEncoding(Charset);
            // Setting null clears Charset. Otherwise the encoding's WebName, such as "utf-8", is
            // stored.
            set => Charset = value?.WebName;
        }

        /// <summary>
        /// 是否缓冲输出；ASP.NET Core 直接写出响应，值只随请求保存
        /// </summary>
        public bool Buffer
        {
            // Reads as true until a value has been stored for this request.
            get => response.HttpContext.Items["System.Web.HttpResponse.Buffer"] as bool? ?? true;
            set => response.HttpContext.Items["System.Web.HttpResponse.Buffer"] = value;
        }

        /// <summary>
        /// 清除尚未发出的响应头
        /// </summary>
        public void ClearHeaders()
        {
            // Once headers have been sent this silently does nothing.
            if (!response.HasStarted)
                response.Headers.Clear();
        }

        /// <summary>
        /// 清除尚未发出的内容
        /// </summary>
        public void ClearContent()
        {
            // The body is truncated only when nothing has been sent and the stream can seek.
            // Otherwise the call does nothing.
            if (!response.HasStarted && response.Body.CanSeek)
                response.Body.SetLength(0);
        }

        /// <summary>
        /// 把已写的内容发出
        /// </summary>
        public void Flush()
        {
            // Blocks the calling thread until the flush completes.
            response.Body.FlushAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// 响应输出流；设置后输出经过新的流
        /// </summary>
        public Stream Filter
        {
            get => response.Body;
            // Replacing Body redirects all later output, including writes through Write and
            // OutputStream.
            set => response.Body = value;
        }

        /// <summary>
        /// 响应输出流；旧版页面同步写入，故允许本请求同步输出
        /// </summary>
        public Stream OutputStream
        {
            get
            {
                // Servers that disallow synchronous IO reject synchronous writes. The setting
                // applies to the whole current request, and when the feature is absent nothing is
                // changed.
                var bodyControl = response.HttpContext.Features.Get<IHttpBodyControlFeature>();
                if (bodyControl != null)
                    bodyControl.AllowSynchronousIO = true;
                return response.Body;
            }
        }

        public Stream Body => response.Body;

        public IHeaderDictionary Headers => response.Headers;

        public void AddHeader(string name, string value)
        {
            // Headers are ignored once End has run. Append adds to any existing values for the
            // name rather than replacing them.
            if (!Ended)
                response.Headers.Append(name, value);
        }

        public void AppendHeader(string name, string value)
        {
            AddHeader(name, value);
        }

        public void Write(string text)
        {
            // Ignored after End. This WriteAsync overload encodes the text as UTF-8, independent
            // of Charset and ContentEncoding.
            if (!Ended)
                response.WriteAsync(text).GetAwaiter().GetResult();
        }

        /// <summary>
        /// 重定向到 url 并结束页面（如 ASP.NET 的 Redirect(url, true)）；"~/" 开头的地址相对于程序根路径
        /// </summary>
        public void Redirect(string url)
        {
            // Substring(1) keeps the slash, so "~/x" with PathBase /app becomes /app/x.
            if (url != null && url.StartsWith("~/"))
                url = response.HttpContext.Request.PathBase + url.Substring(1);
            // Sets the redirect status and Location, then End throws, so Redirect never returns
            // normally.
            response.Redirect(url);
            End();
        }

        /// <summary>
        /// 页面是否已结束，随请求保存
        /// </summary>
        private bool Ended => response.HttpContext.Items.ContainsKey("System.Web.HttpResponse.Ended");

        /// <summary>
        /// 结束页面：如 ASP.NET 抛出 ThreadAbortException，之后的代码不再运行，捕获它的代码也不再写出内容（Write）或响应头（AddHeader）；
        /// 中间件收到后结束本请求，已设的跳转和已写的内容照常发出
        /// </summary>
        public void End()
        {
            // The flag is set before the throw, so code that catches the exception already sees
            // the page as ended.
            response.HttpContext.Items["System.Web.HttpResponse.Ended"] = true;
            // ThreadAbortException has no public constructor, so it is created through its
            // non-public one and thrown as an ordinary exception.
            throw (ThreadAbortException)Activator.CreateInstance(typeof(ThreadAbortException), true);
        }

        /// <summary>
        /// 客户端是否仍连接(请求未被中止)
        /// </summary>
        public bool IsClientConnected => !response.HttpContext.RequestAborted.IsCancellationRequested;

        /// <summary>
        /// 关闭响应：已写的内容发出
        /// </summary>
        public void Close()
        {
            // Blocks until the framework has completed the response.
            response.CompleteAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// 清除尚未发出的响应头和内容
        /// </summary>
        public void Clear()
        {
            // Both steps act only while nothing has been sent.
            ClearHeaders();
            ClearContent();
        }
    }
}

using System.IO;
using Microsoft.AspNetCore.Http;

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

        public static implicit operator Microsoft.AspNetCore.Http.HttpResponse(HttpResponse response) => response?.response;

        public int StatusCode
        {
            get => response.StatusCode;
            set => response.StatusCode = value;
        }

        public string ContentType
        {
            get => response.ContentType;
            set => response.ContentType = value;
        }

        /// <summary>
        /// 响应输出流；设置后输出经过新的流
        /// </summary>
        public Stream Filter
        {
            get => response.Body;
            set => response.Body = value;
        }

        public Stream OutputStream => response.Body;

        public Stream Body => response.Body;

        public IHeaderDictionary Headers => response.Headers;

        public void AddHeader(string name, string value)
        {
            response.Headers.Append(name, value);
        }

        public void AppendHeader(string name, string value)
        {
            AddHeader(name, value);
        }

        public void Write(string text)
        {
            response.WriteAsync(text).GetAwaiter().GetResult();
        }

        /// <summary>
        /// 重定向到 url；"~/" 开头的地址相对于程序根路径
        /// </summary>
        public void Redirect(string url)
        {
            if (url != null && url.StartsWith("~/"))
                url = response.HttpContext.Request.PathBase + url.Substring(1);
            response.Redirect(url);
        }

        /// <summary>
        /// 结束响应：已写的内容发出，之后不能再写
        /// </summary>
        public void End()
        {
            response.CompleteAsync().GetAwaiter().GetResult();
        }
    }
}

namespace System.Web
{
    /// <summary>
    /// 旧版 ASP.NET 的应用对象：模块在 Init 中挂接请求事件
    /// </summary>
    public class HttpApplication
    {
        public HttpContext Context { get; set; }

        public event EventHandler BeginRequest;

        public event EventHandler PostRequestHandlerExecute;

        public event EventHandler EndRequest;
    }
}

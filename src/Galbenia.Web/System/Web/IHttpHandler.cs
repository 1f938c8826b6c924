namespace System.Web
{
    /// <summary>
    /// 旧版 ASP.NET 的 HTTP 处理程序接口，供沿用它的类编译
    /// </summary>
    public interface IHttpHandler
    {
        void ProcessRequest(HttpContext context);

        bool IsReusable { get; }
    }
}

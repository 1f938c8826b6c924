namespace System.Web
{
    /// <summary>
    /// 旧版 ASP.NET 的 HTTP 模块接口，供沿用它的类编译
    /// </summary>
    public interface IHttpModule
    {
        void Init(HttpApplication context);

        void Dispose();
    }
}

using Galbenia.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace System.Web
{
    /// <summary>
    /// 旧版 ASP.NET 的 HttpRuntime
    /// </summary>
    public static class HttpRuntime
    {
        /// <summary>
        /// 结束当前应用程序（已加载的程序集随进程卸载）；由托管它的服务重新启动
        /// </summary>
        public static void UnloadAppDomain()
        {
            WebApp.RootServices?.GetService<IHostApplicationLifetime>()?.StopApplication();
        }
    }
}

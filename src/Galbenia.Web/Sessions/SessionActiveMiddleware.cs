/*
 * Records session activity for each request in the pipeline. The middleware is registered as
 * transient and calls the ISessionOnlineActiveFactory with the session id and the user identifier
 * read from the session. This happens only when a factory was injected, the install setting
 * enables it, and the request is not for a static file, an OPTIONS call or a health path. The
 * session must also have an id, and the factory must not skip the request. Errors in that step are
 * logged, and the next middleware runs in every case.
 */
using Galbenia.Logging;
using Galbenia.Web.Sessions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Galbenia.Web.Sessions
{
    // 自定义中间件
    public class SessionActiveMiddleware : IMiddleware
    {
        /// <summary>
        /// Stays null when the middleware is built without a factory, which turns tracking off.
        /// </summary>
        private readonly ISessionOnlineActiveFactory _sessionActiveFactory;

        public SessionActiveMiddleware(
            ISessionOnlineActiveFactory sessionActiveFactory = null)
        {
            _sessionActiveFactory = sessionActiveFactory;
        }

        public async Task InvokeAsync(HttpContext context, RequestDelegate next)
        {
            try
            {
                //记录活跃时间
                if (_sessionActiveFactory != null && GalbeniaConfiguration.Install.UseSessionActiveMiDleware && !IsSkipRequest(context))
                {
                    // Reading context.Session throws InvalidOperationException when session
                    // middleware is not configured; the catch below logs that error.
                    string sessionId = context?.Session?.Id;
                    // string.Empty is passed as the fallback for the configured identifier key.
                    string userIdentifierValue = context?.Session?.GetValue<string>(GalbeniaConfiguration.Install.SessionNameIdentifier, string.Empty);
                    if (!string.IsNullOrEmpty(sessionId))
                    {
                        if (!_sessionActiveFactory.Skip(context))
                        {
                            await _sessionActiveFactory?.UpdateLastActiveTime(context?.Session, sessionId, userIdentifierValue);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("记录Session会话的中间件时出现异常", ex);
            }
            finally
            {
                // Calling next in finally keeps the request moving even when tracking fails; an
                // exception thrown by next itself still reaches the caller.
                await next(context);
            }

        }

        /// <summary>
        /// Example: "/Content/App.CSS" is lowered to "/content/app.css" and skipped for its
        /// extension, and "/healthz" matches the "/health" prefix.
        /// </summary>
        private bool IsSkipRequest(HttpContext context)
        {
            if (!context.Request.Path.HasValue)
            {
                return true; // 如果请求路径为空，跳过会话管理
            }
            string path = context.Request.Path.ToString().ToLower();
            //静态资源路径
            if (new[] { ".css", ".js", ".png", ".jpg", ".jpeg", ".gif", ".ico", ".svg", ".woff", ".woff2", ".ttf" }.Any(ext => path.EndsWith(ext)))
            {
                return true;
            }
            //OPTIONS解除拦截
            if (context.Request.Method == HttpMethod.Options.Method)
            {
                return true;
            }
            //健康检查
            if (path.StartsWith("/health") || path.StartsWith("/monitor"))
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// SessionActiveMiddlewareExtensions扩展类，用于注册和启用会话活跃中间件。
    /// </summary>
    public static class SessionActiveMiddlewareExtensions
    {

        /// <summary>
        /// UseMiddleware with an IMiddleware type resolves the instance from request services, so
        /// this registration must be in place before requests arrive.
        /// </summary>
        public static IServiceCollection AddSessionActiveMiddleware(this IServiceCollection services)
        {
            services.AddTransient<SessionActiveMiddleware>();
            return services;
        }

        public static IApplicationBuilder UseSessionActiveMiddleware(this IApplicationBuilder builder)
        {
            try
            {
                // A missing factory is only reported; the middleware is still added and runs with
                // a null factory.
                var sessionActiveFactory = builder.ApplicationServices.GetService<ISessionOnlineActiveFactory>();
                if (sessionActiveFactory == null)
                {
                    Console.WriteLine("未注册找到SessionActiveFactory实例");
                    Log.Error($"未注册找到SessionActiveFactory实例，必须在中间件启用之前注册该类");
                }
                return builder.UseMiddleware<SessionActiveMiddleware>();
            }
            catch (Exception ex)
            {
                // If adding the middleware fails, the builder is returned without it.
                Log.Error("使用SessionActiveMiddleware时出现异常", ex);
            }
            return builder;
        }
    }
}

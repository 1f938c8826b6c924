/*
 * Starts the web host: it registers services and configuration, builds the app, wires the pipeline
 * with the Gspx, resource and Ajax handlers, and blocks in Run. Callers can inject code before
 * Build, after the built-in middleware and IoC install, and after the three handlers.
 * GalbeniaConfiguration.Install holds shared settings that ReLoadArgs changes in place.
 */
using Galbenia.Web;
using Galbenia.Web.Caches;
using Galbenia.Web.Common;
using Galbenia.Web.Configuration;
using Galbenia.Web.Gspx.Middleware;
using Galbenia.Web.Sessions;
using Galbenia.Web.Utils;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Hosting;

namespace System;

/// <summary>
/// 应用配置
/// </summary>
public class GalbeniaConfiguration
{
    /// <summary>
    /// 网站Id
    /// </summary>
    public string SiteId { get; internal set; } = WebUtils.SiteId;

    /// <summary>
    /// 筛选缓存使用键
    /// </summary>
    public string SessionNameIdentifier { get; internal set; } = "UserId";

    /// <summary>
    /// 使用自动续期
    /// </summary>
    public bool UseSessionActiveMiDleware { get; internal set; } = true;

    /// <summary>
    /// Calling it with no arguments sets SessionNameIdentifier to "User", not the initial "UserId".
    /// It returns the same instance for chaining.
    /// </summary>
    public GalbeniaConfiguration ReLoadArgs(string sessionNameIdentifier = "User", bool useSessionActiveMiDleware = true)
    {
        SessionNameIdentifier = sessionNameIdentifier;
        UseSessionActiveMiDleware = useSessionActiveMiDleware;
        return this;
    }

    public static GalbeniaConfiguration Install { get; set; } = new();
}

public static class Server
{
    public static void Run(string[] args,
        Action<WebApplicationBuilder> injectActionBeforeBuilder = default,
        Action<WebApplicationBuilder, WebApplication> injectActionAfterBuild = default,
        Action<WebApplicationBuilder, WebApplication> injectActionAfterMiddlewares = default
        )
    {
        var builder = WebApplication.CreateBuilder(args);

        HttpContextHelper.Environment = builder.Environment;
        builder.Services.AddLogo();
        builder.Services.AddSignalR();
        builder.Services.AddCors();
        // Fills InternalApp, which WebApp.Configuration and GetServiceProvider read.
        builder.ConfigureApplication();

        builder.Services.AddSessionActiveMiddleware()
            .AddMemoryCache();

        // The file is required, so startup stops if it is missing. It also reloads on change,
        // which fires the reload tokens that options listeners watch.
        builder.Configuration.SetBasePath(builder.Environment.ContentRootPath).
            AddJsonFile("appsettings.json", optional: false, reloadOnChange: true);

        GalbeniaWebSection.SetConfiguration(builder.Configuration);

        builder.Services.AddHttpContextAccessor();
        // Session data goes through SessionCache, because the session store uses the registered
        // IDistributedCache.
        builder.Services.AddSingleton<IDistributedCache, SessionCache>();

        builder.Services.AddSession(options =>
        {
            options.Cookie.Name = WebUtils.CookieName;
            options.Cookie.HttpOnly = true;
        });

        injectActionBeforeBuilder?.Invoke(builder);

        var app = builder.Build();
        // While this is null, WebApp.GetServiceProvider builds a new provider from the service
        // collection on each call.
        Galbenia.Web.InternalApp.RootServices = app.Services;

        if (app.Environment.IsDevelopment())
        {
            app.UseDeveloperExceptionPage();
        }
        else
        {
            app.UseExceptionHandler("/error");
        }

        app.UseStaticFiles();
        app.UseCors("AllowAll");
        app.UseRouting();

        // Placed after routing and before the custom handlers, so those handlers can use
        // HttpContext.Session.
        app.UseSession()
            .UseSessionActiveMiddleware();

        // Runs after Build because it needs the built container's accessor and data-protection
        // provider.
        HttpContextHelper.Configure(app.Services.GetService<IHttpContextAccessor>(), app.Services.GetService<Microsoft.AspNetCore.DataProtection.IDataProtectionProvider>());

        Galbenia.Dependency.IocManager.Instance
            .InstallGalbeniaWeb()
            .InstallGalbeniaCacheService();

        injectActionAfterBuild?.Invoke(builder, app);

        app.UseMiddleware<GspxMiddleware>();
        app.UseMiddleware<ResourceMiddleware>();
        app.UseMiddleware<AjaxMiddleware>();

        injectActionAfterMiddlewares?.Invoke(builder, app);

        //处理默认启动
        app.Use(async (context, next) =>
        {
            // Registered after the three handlers, so it only sees requests they pass on. With
            // PathBase "/app", a request for "/" redirects to "/app/Default.gspx".
            if (string.IsNullOrEmpty(context.Request.Path) || context.Request.Path == "/")
            {
                var pathBase = context.Request.PathBase.Value;
                context.Response.Redirect($"{pathBase}/Default.gspx");
                return;
            }

            await next();
        });

        // Blocks until shutdown; a null URL keeps the configured endpoints.
        app.Run(default(string));
    }
}

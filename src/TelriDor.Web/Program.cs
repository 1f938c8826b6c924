/*
 * Starts the web host and sets up the application's framework, container and UI defaults. Main
 * passes three delegates to System.Server.Run: the first sets request limits and registers options
 * and services on the builder, the second adds the logging middleware and the single-sign-on
 * route, and the third runs start-up on the built app. That start-up builds the container through
 * AppBootstrapper and registers fallback services and the host's IServiceProvider before
 * Initialize. It then fills in program information, applies global grid and page settings, starts
 * logging, the API, the Redis queue and scheduling, and serves three folders as static files. The
 * DogClient launcher and plugin loading run on background tasks that start-up does not wait for.
 */
using Microsoft.AspNetCore.Builder;
using System;
using System.IO;
using System.Linq;
using JalviTec.ORM;
using TelriDor.Web.FrameWorks.Utils;
using TelriDor.Web.Core;
using TelriDor.Web.FrameWorks.ControlsEx;
using System.Threading.Tasks;
using System.Threading;
using TelriDor.Web.Api;
using TelriDor.Web.FrameWorks.Caching.Redis;
using TelriDor.Web.FrameWorks.Application;
using TelriDor.Web.Logger;
using JalviTec.DogClient;
using TelriDor.ConfigOptions;
using TelriDor.DbConnection;
using Castle.Core;
using Galbenia.Web.Script;
using Galbenia.Dependency;
using Galbenia.Web.Script.UI;
using TelriDor.Web.FrameWorks.Threading;
using TelriDor.Web.FrameWorks.SignalR;
using Castle.MicroKernel.SubSystems.Configuration;
using Galbenia.Web.Extensions.Middleware;
using Galbenia.Web;
using Castle.MicroKernel.Lifestyle;
using Galbenia.Web.Ajax;
using System.Reflection;
using Microsoft.Extensions.Hosting;
using IocInstance = TelriDor.Web.FrameWorks.IocInstance;
using Microsoft.Extensions.Options;
using Galbenia.Web.Options;
using TelriDor.Web.Core.Plugin;
using TelriDor.Web.Core.Config;
using TelriDor.PushMessageSDK;
using TelriDor.Web.Authorizations;
using Galbenia.Web.Sessions;
using Castle.MicroKernel.Registration;
using TelriDor.Web.BillPublicService;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.SignalR;
using TelriDor.Web.ReportModules;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Logging;

namespace TelriDor.Web
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            //先注册，不然这里面会找不到IIocResolver了。
            System.Server.Run(args, builder =>
            {
                // Runs before any options are registered, so the framework and web configuration
                // are initialised and the upload limits are set first.
                builder.S3ApplicationBuilder();
                builder.Services.AddConfigurableOptions<AppInfoOptions>();
                // 载入Carpa运行参数
                System.GalbeniaConfiguration.Install.ReLoadArgs("User", true);
                // Registered as a singleton, so one factory instance is shared by every request.
                builder.Services.AddSingleton<ISessionOnlineActiveFactory, SessionOnlineActiveFactory>();
            }, (builder, app) =>
            {
                // Registered ahead of the /ssologin.ashx route, so requests to that route pass
                // through this middleware.
                app.UseMiddleware<Galbenia.Web.Extensions.Middleware.LogMiddleware>();

                app.Map("/ssologin.ashx", async (HttpContext contxt) =>
                  {
                      // The route matches any HTTP method and hands the request to the shared
                      // ssologin instance.
                      ssologin.Instance.DoPostRequest(contxt);
                  });
            },
            (builder, app) =>
            {
                ThreadCultureSanitizer.Sanitize();
                // 设置配置文件
                FrameWorks.Configuration.TelriDorSection.Initialize(app.Configuration);
                // The container is created first, then RegisterService and the IServiceProvider
                // registration add to it, and only after that is Initialize called; InitProgram
                // comes later because it resolves IProgramsConfiguration from the initialised
                // container.
                var appBootstrapper = AppBootstrapper.Create<StartupModule>();
                IocStartup.Startup(appBootstrapper);
                RegisterService(appBootstrapper.IocManager);
                // Makes the host's service provider resolvable through Castle as one shared
                // instance.
                appBootstrapper.IocManager.IocContainer.Register(Component.For<IServiceProvider>().Instance(app.Services).LifestyleSingleton());
                appBootstrapper.Initialize();
                AppConfig.Current.InvokerAction(vk: string.Empty);
                InitProgram(appBootstrapper.IocManager);
                // 调用授权中心
                Task.Factory.StartNew(() =>
                {
                    // Runs on a background task, so start-up goes on without waiting; the host URL
                    // comes from the AppInfoOptions registered on the builder.
                    var customConfig = new JalviTec.DogClient.Configuration()
                    {
                        HostUrl = WebApp.GetOptions<AppInfoOptions>().DogClient.HostUrl
                    };
                    Launcher.Initialization(configuration: customConfig);
                });
                // 获取控件扩展实例并执行注册事件
                var controlsExRegister = App.Resolve<ITelriDorControlsExRegister>();
                // The null-conditional call skips registration when no extension instance is
                // resolved.
                controlsExRegister?.Register();
                // Only the current start-up thread gets the zh-CN culture; other threads keep
                // their own culture.
                Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture("zh-CN");
                // 注册sqlsugar的全局事件
                SqlSugarEntityService.RegGlobalEventArgs((pertyInfo, clsInfo) =>
                {
                    // A property carrying IgnoreColumnAttribute is marked as ignored, and the
                    // column info of every other property is passed back unchanged.
                    var ignoreAttr = pertyInfo.GetCustomAttributes<TelriDor.IgnoreColumnAttribute>().FirstOrDefault();
                    if (ignoreAttr != null)
                    {
                        clsInfo.IsIgnore = true;
                    }

                    return clsInfo;

                });
                // The login URL comes from the skin manager and is registered together with the
                // session user ID key.
                Galbenia.Web.Script.Settings.LoginPageURL = SkinsManager.GetLoginUrl();
                Galbenia.Web.Script.Page.RegisterLoginPage(Galbenia.Web.Script.Settings.LoginPageURL, AppConfig.Current.SessionUserIDKey);
                Galbenia.Web.Script.Settings.ClientWidthContextName = "ClientWidth";
                Galbenia.Web.Script.Settings.ClientHeightContextName = "ClientHeight";
                Galbenia.Web.Script.Settings.GridColumnDefaultHeaderAlign = HAlign.Center;
                Galbenia.Web.Script.Settings.OkButtonText = "确 定";
                Galbenia.Web.Script.Settings.CloseButtonText = "关 闭";
                Galbenia.Web.Script.Settings.CancelButtonText = "取 消";
                Galbenia.Web.Script.Settings.GotoPageButtonText = "转 到";
                Galbenia.Web.Script.Settings.ButtonAutoWidth = true;
                Galbenia.Web.Script.Settings.DefaultSelectorValue = string.Empty;
                Galbenia.Web.Script.Settings.GridPagerDefaultShowRefreshButton = true;
                Galbenia.Web.Script.Settings.GridDefaultAllowResize = true;
                Galbenia.Web.Script.Settings.MaxMDIPageCount = 15;
                Galbenia.Web.Script.Settings.GridPagerDropDownNumericButton = false;
                Galbenia.Web.Script.Settings.NumberEditDefaultShowCalculator = true;
                Galbenia.Web.Script.Settings.GridDefaultShowRowIndicator = true;
                Galbenia.Web.Script.Settings.GridDefaultAllowCopy = true;
                Galbenia.Web.Script.Settings.GridDefaultWordWrap = false;
                Galbenia.Web.Script.Settings.GridPagerDefaultMaxPageSize = 1000;
                Galbenia.Web.Script.Settings.GridPagerDefaultShowGotoButton = true;
                Galbenia.Web.Script.Settings.MinClientWidth = 1260;
                Galbenia.Web.Script.Settings.DbPagerDataSourceDefaultUseMemorySort = true;
                Galbenia.Web.Script.Settings.DefaultEnableStep = false;
                Galbenia.Web.Script.Settings.EnableSaveMDIPageLocation = false;
                // The log connection string is resolved once at start-up, with an empty database
                // name.
                Galbenia.Web.Script.Settings.LogModuleConnectionString = ConnectionUtils.GetConnectionStringForLog(dbName: string.Empty);

                PushMessageSDKConfig.RegisterImp(new TelriDorPushMessageLoad());

                // 加载皮肤设置
                SkinsManager.LoadSkin();
                // 设置默认的表格间隔
                Galbenia.Web.Script.Settings.DefaultGridSpace = 2;
                // 启动logger
                LoggerManager.Start(applicationBuilder: appBootstrapper);
                Galbenia.Web.Script.Settings.LayoutMaxLevel = 7;
                // 设置列可排序
                Galbenia.Web.Script.Settings.GridDefaultAllowSort = true;
                Galbenia.Web.Script.Settings.EnableGlobalUIConfig = false;
                // The API, the Redis pipeline queue and the Quartz schedules are started in that
                // order on the start-up thread, after logging has started.
                ApiBootstrapper.Instance.Startup();
                RedisPipelineQueue.Initialize();
                Quartz.ScheduleConfig.ScheduleConfiguration();

                // Plugin loading and API method data are filled in on a background task; start-up
                // does not wait for it, and any exception stays inside that task.
                Task.Factory.StartNew(() =>
                {
                    PlugInManager.PluginInit();
                    ApiWebServiceMethodData.SetMethodData();
                });

                // 将 MinAppUserData 文件夹作为静态文件目录
                var minAppUserDataPath = Path.Combine(AppContext.BaseDirectory, "MinAppUserData");
                // PhysicalFileProvider requires an existing directory, so the folder is created
                // before the provider is built.
                if (!Directory.Exists(minAppUserDataPath))
                {
                    Directory.CreateDirectory(minAppUserDataPath);
                    app.Logger.LogInformation("文件夹 {Path} 不存在，已自动创建", minAppUserDataPath);
                }

                // Files in that folder are served under the /MinAppUserData URL prefix.
                app.UseStaticFiles(new StaticFileOptions
                {
                    FileProvider = new PhysicalFileProvider(minAppUserDataPath),
                    RequestPath = "/MinAppUserData" // URL 前缀
                });

                // Serves DataCenter/SelfMadePlanSchedule under the matching URL path, and the next
                // block does the same for SelfMadeSynthesizeView.
                app.UseStaticFiles(new StaticFileOptions
                {
                    FileProvider = new PhysicalFileProvider(Path.Combine(AppContext.BaseDirectory, "DataCenter", "SelfMadePlanSchedule")),
                    RequestPath = new PathString("/DataCenter/SelfMadePlanSchedule")
                });

                app.UseStaticFiles(new StaticFileOptions
                {
                    FileProvider = new PhysicalFileProvider(Path.Combine(AppContext.BaseDirectory, "DataCenter", "SelfMadeSynthesizeView")),
                    RequestPath = new PathString("/DataCenter/SelfMadeSynthesizeView")
                });

                // SignalR clients connect to CommonHub at /commonHub.
                app.MapHub<CommonHub>("/commonHub");
                app.UseEndpoints(endpoints =>
                {

                });

            });
        }
        /// <summary>
        /// 注册进程服务
        /// </summary>
        /// <param name="ioc"></param>
        private static void RegisterService(IIocManager ioc)
        {
            // FileLogger is added only when nothing has registered ILogger yet, so an earlier
            // registration takes precedence.
            if (!ioc.IsRegistered<ILogger>())
            {
                ioc.Register<ILogger, FileLogger>(DependencyLifeStyle.Singleton);
            }
            if (!ioc.IsRegistered<IHostEnvironment>())
            {
                // The same fallback rule applies to IHostEnvironment, using the hosting library's
                // HostingEnvironment class.
                ioc.Register<IHostEnvironment, Microsoft.Extensions.Hosting.Internal.HostingEnvironment>(DependencyLifeStyle.Singleton);
            }
        }

        /// <summary>
        /// 初始化Web配置
        /// </summary>
        private static void InitWebConfig()
        {
            (new AppConfig()).Init();
        }

        /// <summary>
        /// 初始化程序相关信息
        /// </summary>
        private static void InitProgram(IIocManager ioc)
        {
            // The callback fills the program entity with the web paths, the current AppDomain id,
            // and the master database name and server from the cached connection configuration.
            var appInfo = ioc.Resolve<Web.FrameWorks.Application.IProgramsConfiguration>();

            appInfo.Initialize((entity) =>
            {
                var dbInfo = ConnectionUtils.GetConfigCacheEntity();

                entity.AppRootPath = Galbenia.Web.Common.WebUtils.AppRootPath;
                entity.BaseDirectory = Galbenia.Web.HttpContextHelper.ContentRootPath;
                entity.DomainID = AppDomain.CurrentDomain.Id;
                entity.FxMasterDBName = dbInfo.DBName;
                entity.DBServer = dbInfo.DBServer;
            });
        }


        /// <summary>
        /// 初始化启动器
        /// </summary>
        /// <param name="builder"></param>
        private static void S3ApplicationBuilder(this WebApplicationBuilder builder)
        {
            Galbenia.Web.ApplicationConfig.GalbeniaConfig.InitConfig();
            //webconfig初始化
            InitWebConfig();
            // Default of 15 MB, that is 15 × 1024 × 1024 = 15,728,640 bytes.
            long maxReponseFile = 15 * 1024 * 1024L; // 增加文件限制

            // MaxResponseFileMB must be a whole number of megabytes, so "50" becomes 52,428,800
            // bytes; when parsing fails, size stays 0.
            if (long.TryParse(TelriDor.Web.Core.Config.AppConfig.Current.MaxResponseFileMB, out long size))
            {
                maxReponseFile = size * 1024 * 1024;
            }
            // Because size is a long, comparing it with 26.8 means 27 or more: "27" sets both
            // limits to 28,311,552 bytes, while "26", 0 or text that does not parse leaves the
            // Kestrel and form limits at their defaults.
            if (size >= 26.8)
            {
                builder.WebHost.ConfigureKestrel(options =>
                {
                    options.Limits.MaxRequestBodySize = maxReponseFile; // 下载限制也应大于或等于上传限制
                });

                // 配置全局表单大小限制
                builder.Services.Configure<FormOptions>(options =>
                {
                    // Multipart form bodies get the same byte limit as the Kestrel request body.
                    options.MultipartBodyLengthLimit = maxReponseFile;
                });
            }
        }
    }
}

using Galbenia.Web.ApplicationConfig;
using Galbenia.Web.Extensions.Middleware;
using Microsoft.Extensions.DependencyInjection;
using static System.Server;

internal class Program
{
    private static void Main(string[] args)
    {
        Run(args,
            injectActionBeforeBuilder: (builder) =>
            {
                // Config is initialised before the builder runs so later startup steps can read
                // it.
                GalbeniaConfig.InitConfig();
                // the ERP's web settings, read as the ERP program's start reads them
                new TelriDor.Web.Core.Config.AppConfig().Init();
                // the sessions' activity, which the framework's session middleware asks for
                builder.Services.AddSingleton<Galbenia.Web.Sessions.ISessionOnlineActiveFactory, Galbenia.Web.Sessions.DefaultSessionOnlineActiveFactory>();
            },
            injectActionAfterBuild: (builder, app) =>
            {
                // Registered after build, so every incoming request passes through the logging
                // middleware.
                app.UseMiddleware<LogMiddleware>();
            },
            injectActionAfterMiddlewares: (builder, app) =>
            {
                // The ERP's modules, whose services the invokers and pages call, started as the ERP
                // program starts them: settings, container, module installs.
                TelriDor.Web.FrameWorks.Configuration.TelriDorSection.Initialize(app.Configuration);
                var appBootstrapper = TelriDor.Web.FrameWorks.Application.AppBootstrapper.Create<TelriDor.Web.StartupModule>();
                TelriDor.Web.IocStartup.Startup(appBootstrapper);
                if (!appBootstrapper.IocManager.IsRegistered<TelriDor.ILogger>())
                {
                    appBootstrapper.IocManager.Register<TelriDor.ILogger, TelriDor.Web.Logger.FileLogger>(Galbenia.Dependency.DependencyLifeStyle.Singleton);
                }
                appBootstrapper.Initialize();
                Galbenia.Web.Script.Settings.ClientWidthContextName = "ClientWidth";
                Galbenia.Web.Script.Settings.ClientHeightContextName = "ClientHeight";
                // The API's service names and codes; its gateway is the page ApiWLTGateway.gspx.
                TelriDor.VelraLia.ApiBootstrapper.Instance.Register();
            }

            );
    }
}

using System;
using System.IO;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Session;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web;
using TelriDor.Web.BasicConfigModules;
using TelriDor.Web.BasicConfigModules.Application.Services.Area;
using TelriDor.Web.Core.Config;
using TelriDor.Web.Core.Connection;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.FrameWorks.Application;
using TelriDor.Web.FrameWorks.Modules;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Manufacture;
using Galbenia.Web;
using IDbHelperCreator = Galbenia.Web.Script.IDbHelperCreator;
using IocManager = Galbenia.Dependency.IocManager;
using LoginUserInfo = TelriDor.Web.LoginUserInfo;
using NullLogger = TelriDor.NullLogger;
using TelriDorSession = TelriDor.TelriDorSession;

namespace Enterprise.Tests.TelriDorBasicConfig
{
    /// <summary>
    /// As the program's StartupModule, which names the basic configuration module (037) and the manufacture module (048, with 049's core under it)
    /// </summary>
    [DependsOn(typeof(BasicConfigModule), typeof(ManufactureModule))]
    public class BasicConfigBootModule : AppModule { }

    /// <summary>
    /// The basic configuration module booted as the program does, and a request whose session holds a user as
    /// LoginService leaves it once its licence check has passed; the databases are on 127.0.0.1:1, where nothing
    /// listens: a job ends at the connection error. Tests that use it share the container: [Collection("ContentRoot")].
    /// </summary>
    public static class BasicConfigBoot
    {
        private sealed class Request : IDisposable
        {
            public void Dispose() => ConnectionUtils.ClearConnection();
        }

        /// <summary>
        /// Boots the modules once a process and logs the user in; disposing it drops the connection settings
        /// </summary>
        public static IDisposable LoggedIn()
        {
            var ioc = IocManager.Instance;
            ioc.InstallGalbeniaWeb().InstallGalbeniaCacheService();
            var app = AppBootstrapper.Create<BasicConfigBootModule>();
            // as the program's IocStartup does
            if (!ioc.IsRegistered<IDbContextFactory>()) app.UseSqlServer();
            if (!ioc.IsRegistered<IDbHelperCreator>()) ioc.Register<IDbHelperCreator, SessionDbHelperCreator>();
            if (!ioc.IsRegistered<ILimitValidatorManager>()) ioc.Register<ILimitValidatorManager, LimitValidatorManager>();
            app.UseValidation();
            if (!ioc.IsRegistered<ITelriDorSession>()) ioc.Register<ITelriDorSession, TelriDorSession>();
            if (!ioc.IsRegistered<IUserIdentifier>())
                ioc.IocContainer.Register(Castle.MicroKernel.Registration.Component.For<IUserIdentifier>().ImplementedBy<TelriDorSession>().Named("boot.IUserIdentifier").LifestyleTransient());
            if (!ioc.IsRegistered<ILogger>())
                ioc.IocContainer.Register(Castle.MicroKernel.Registration.Component.For<ILogger>().Instance(NullLogger.Instance));
            // the ERP's modules share one assembly, registered once a process: another test may have booted it
            if (!ioc.IsRegistered<IAreaAppService>()) app.Initialize();

            var context = new DefaultHttpContext();
            var session = new DistributedSession(new MemoryDistributedCache(Options.Create(new MemoryDistributedCacheOptions())), Guid.NewGuid().ToString(), TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(1), () => true, NullLoggerFactory.Instance, true);
            context.Features.Set<ISessionFeature>(new SessionFeature { Session = session });
            HttpContextHelper.Configure(new HttpContextAccessor { HttpContext = context }, new EphemeralDataProtectionProvider());
            if (AppConfig.Current == null)
            {
                Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "settings"));
                new AppConfig().Init(); // as the program's start does
            }
            // the master database's server, as the program reads it from Script/acs.dat
            ConnectionUtils.AddConnection(new ConnectionConfig { ConfigId = "TelriDor_db__file0", ConnectionString = new ConnectionEntity { DBServer = "127.0.0.1,1", DBName = "fxmaster", DBUserName = "sa", DBPassword = "x" } });
            // the account database's connection string on that server, as LoginService gives it
            SessionManager.SetLoginInfo(new LoginUserInfo { CompanyID = 7, AccountID = 3, UserID = 5, DataBase = "erp_3", IsERP = 1, IsActived = 1, ConnectionString = ConnectionUtils.GetConnectionString("erp_3") });
            return new Request();
        }
    }
}

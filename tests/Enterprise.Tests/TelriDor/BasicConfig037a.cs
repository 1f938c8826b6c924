using System;
using System.Data.Common;
using System.IO;
using Castle.DynamicProxy;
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
using TelriDor.Web.BasicConfigModules.Application.Dto.Area;
using TelriDor.Web.BasicConfigModules.Application.Services.Area;
using TelriDor.Web.BasicConfigModules.Base.Area;
using TelriDor.Web.BasicConfigModules.Base.Bank;
using TelriDor.Web.BasicConfigModules.Base.Bank.Dtos;
using TelriDor.Web.BasicConfigModules.Base.BankAccount;
using TelriDor.Web.BasicConfigModules.Base.BankAccount.Dtos;
using TelriDor.Web.Caches;
using TelriDor.Web.Core.Config;
using TelriDor.Web.Core.Connection;
using TelriDor.Web.FrameWorks.Application;
using TelriDor.Web.FrameWorks.Modules;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using Galbenia.Web;
using Xunit;
using HashObject = Galbenia.Web.Script.HashObject;
using IDbHelperCreator = Galbenia.Web.Script.IDbHelperCreator;
using IocManager = Galbenia.Dependency.IocManager;
using NullLogger = TelriDor.NullLogger;
using LoginUserInfo = TelriDor.Web.LoginUserInfo;
using TelriDorSession = TelriDor.TelriDorSession;

namespace Enterprise.Tests.TelriDorBasicConfig037a
{
    /// <summary>
    /// As the program's StartupModule, which names the basic configuration module
    /// </summary>
    [DependsOn(typeof(BasicConfigModule))]
    public class BasicConfig037aStartModule : AppModule { }

    /// <summary>
    /// The basic-data pages of 037's Base folder: a bank's save and the bank account list's query through
    /// their pages behind the login, up to the SQL they send; the rules the bank account's closing and the
    /// area's save check before the database.
    /// </summary>
    // alone: it boots the modules into the shared container and sets the current request
    [Collection("ContentRoot")]
    public class BasicConfig037aTests
    {
        private class NothingCached : IInterceptor
        {
            public void Intercept(IInvocation invocation) => invocation.ReturnValue = null;
        }

        private static void LoggedIn()
        {
            var ioc = IocManager.Instance;
            ioc.InstallGalbeniaWeb().InstallGalbeniaCacheService();
            var app = AppBootstrapper.Create<BasicConfig037aStartModule>();
            if (!ioc.IsRegistered<IDbContextFactory>()) app.UseSqlServer();
            if (!ioc.IsRegistered<ITelriDorSession>()) ioc.Register<ITelriDorSession, TelriDorSession>();
            // the session's DbHelper, as the program's IocStartup registers it
            if (!ioc.IsRegistered<IDbHelperCreator>()) ioc.Register<IDbHelperCreator, SessionDbHelperCreator>();
            // the user settings come from the account database's caches, which are not there: every setting is off
            if (!ioc.IsRegistered<ICacheDefineManager>())
                ioc.IocContainer.Register(Castle.MicroKernel.Registration.Component.For<ICacheDefineManager>().Instance(new ProxyGenerator().CreateInterfaceProxyWithoutTarget<ICacheDefineManager>(new NothingCached())));
            if (!ioc.IsRegistered<ILogger>())
                ioc.IocContainer.Register(Castle.MicroKernel.Registration.Component.For<ILogger>().Instance(NullLogger.Instance));
            app.UseValidation();
            // the ERP's modules share one assembly, registered once a process: another test may have booted it
            if (!ioc.IsRegistered<IAreaAppService>()) app.Initialize();

            // behind the login: the user is put into the session as LoginService does once its licence check has passed
            var context = new DefaultHttpContext();
            context.Features.Set<ISessionFeature>(new SessionFeature { Session = new DistributedSession(new MemoryDistributedCache(Options.Create(new MemoryDistributedCacheOptions())), Guid.NewGuid().ToString(), TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(1), () => true, NullLoggerFactory.Instance, true) });
            HttpContextHelper.Configure(new HttpContextAccessor { HttpContext = context }, new EphemeralDataProtectionProvider());
            if (AppConfig.Current == null)
            {
                Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "settings"));
                new AppConfig().Init(); // as the program's start does
            }
            SessionManager.SetLoginInfo(new LoginUserInfo { CompanyID = 7, AccountID = 3, UserID = 5, DataBase = "erp_3", IsERP = 1, IsActived = 1 });
            // the account database's server, as the program reads it from Script/acs.dat; nothing listens on 127.0.0.1:1
            ConnectionUtils.AddConnection(new ConnectionConfig { ConfigId = "TelriDor_db__file0", ConnectionString = new ConnectionEntity { DBServer = "127.0.0.1,1", DBName = "fxmaster", DBUserName = "sa", DBPassword = "x" } });
        }

        [Fact]
        public void ABanksSaveThroughItsPageReachesTheAccountDatabase()
        {
            LoggedIn();
            try
            {
                // the page hands the bank to the module's per-database service, which runs Gp_AddOrEditTe_Bank
                Assert.ThrowsAny<DbException>(() => new BankEdit().Save(new BankDto { Type = 1, UserCode = "B01", FullName = "工商银行" }));
            }
            finally
            {
                ConnectionUtils.ClearConnection();
            }
        }

        [Fact]
        public void TheBankAccountListsQueryReachesTheAccountDatabase()
        {
            LoggedIn();
            try
            {
                var accounts = new BankAccountListPagerDataSource();
                accounts.SetQueryParams(new HashObject { ["usercode"] = "Y01", ["isdestory"] = 1 });

                Assert.ThrowsAny<DbException>(() => accounts.GetQuery());
            }
            finally
            {
                ConnectionUtils.ClearConnection();
            }
        }

        [Fact]
        public void ABankAccountIsNotClosedBeforeTheDayItWasOpened()
        {
            LoggedIn();
            try
            {
                var page = new BankAccountCancel();
                var opened = new DateTime(2024, 5, 1);

                var refused = Assert.Throws<Exception>(() => page.Cancel(new BankAccountCancellationDto { Id = 1, CreateDate = opened, DestroyDate = opened.AddDays(-1) }));
                Assert.Equal("银行销户日期必须大于或者等于开户日期!!", refused.Message);
                // closed on the day it was opened, it goes on to the database
                Assert.ThrowsAny<DbException>(() => page.Cancel(new BankAccountCancellationDto { Id = 1, CreateDate = opened, DestroyDate = opened }));
            }
            finally
            {
                ConnectionUtils.ClearConnection();
            }
        }

        [Fact]
        public void AnAreasSaveThroughItsPageIsRefusedAnEmptyNameOrCode()
        {
            LoggedIn();
            try
            {
                var page = new AreaList();

                var refused = page.Save(new SaveAreaInput { UserCode = "01" });
                Assert.Equal((-1, "名称不能为空!"), (refused.Id, refused.Message));
                refused = page.Save(new SaveAreaInput { FullName = "华东" });
                Assert.Equal((-1, "编号不能为空!"), (refused.Id, refused.Message));
            }
            finally
            {
                ConnectionUtils.ClearConnection();
            }
        }
    }
}

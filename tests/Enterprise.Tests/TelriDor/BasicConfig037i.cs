using System;
using System.Collections.Generic;
using System.IO;
using Galbenia.Web;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Session;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web;
using TelriDor.Web.BasicConfigModules;
using TelriDor.Web.BasicConfigModules.SysManage.AcPeriodConfigurations;
using TelriDor.Web.Core.Config;
using TelriDor.Web.Core.Connection;
using TelriDor.Web.CoreModules.UI.Tools.Excel.PacketWholeExcel;
using TelriDor.Web.FrameWorks.Application;
using TelriDor.Web.FrameWorks.Modules;
using TelriDor.Web.OpManage.AccountManagement.ModflyAccount.Dto;
using Xunit;
using IocManager = Galbenia.Dependency.IocManager;
using LoginUserInfo = TelriDor.Web.LoginUserInfo;
using NullLogger = TelriDor.NullLogger;
using TelriDorSession = TelriDor.TelriDorSession;

namespace Enterprise.Tests.TelriDorBasicConfig
{
    [DependsOn(typeof(BasicConfigModule))]
    public class PeriodPasswordStartModule : AppModule { }

    /// <summary>
    /// The start's pages that waited for 037: the account period page's save reaches the account database, and the
    /// first-login password page refuses an empty or unconfirmed password before it looks the account up in the
    /// master list, which a sound request reaches.
    /// </summary>
    // alone: it sets the current request that HttpContext.Current reads and boots the modules into the shared container
    [Collection("ContentRoot")]
    public class BasicConfig037iTests
    {
        private static void Boot()
        {
            var ioc = IocManager.Instance;
            ioc.InstallGalbeniaWeb().InstallGalbeniaCacheService();
            var app = AppBootstrapper.Create<PeriodPasswordStartModule>();
            if (!ioc.IsRegistered<IDbContextFactory>()) app.UseSqlServer();
            if (!ioc.IsRegistered<ILogger>())
                ioc.IocContainer.Register(Castle.MicroKernel.Registration.Component.For<ILogger>().Instance(NullLogger.Instance));
            if (!ioc.IsRegistered<ITelriDorSession>()) ioc.Register<ITelriDorSession, TelriDorSession>();
            // the ERP's modules share one assembly, registered once a process: another test may have booted it
            if (!ioc.IsRegistered<IPacketAppManger>()) app.Initialize();
        }

        // a request whose session holds a user, as LoginService leaves it once its licence check has passed (the
        // password page needs none); the databases are on 127.0.0.1:1, where nothing listens
        private sealed class Request : IDisposable
        {
            public Request(bool loggedIn)
            {
                Boot();
                var context = new DefaultHttpContext();
                var cache = new MemoryDistributedCache(Options.Create(new MemoryDistributedCacheOptions()));
                var session = new DistributedSession(cache, Guid.NewGuid().ToString(), TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(1), () => true, NullLoggerFactory.Instance, true);
                context.Features.Set<ISessionFeature>(new SessionFeature { Session = session });
                HttpContextHelper.Configure(new HttpContextAccessor { HttpContext = context }, new EphemeralDataProtectionProvider());
                if (AppConfig.Current == null)
                {
                    Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "settings"));
                    new AppConfig().Init(); // as the program's start does
                }
                if (loggedIn)
                    SessionManager.SetLoginInfo(new LoginUserInfo { CompanyID = 7, AccountID = 3, UserID = 5, DataBase = "erp_3", IsERP = 1, IsActived = 1 });
                ConnectionUtils.AddConnection(new ConnectionConfig { ConfigId = "TelriDor_db__file0", ConnectionString = new ConnectionEntity { DBServer = "127.0.0.1,1", DBName = "fxmaster", DBUserName = "sa", DBPassword = "x" } });
            }

            public void Dispose() => ConnectionUtils.ClearConnection();
        }

        [Fact]
        public void TheAccountPeriodPagesSaveReachesTheAccountDatabase()
        {
            using var request = new Request(loggedIn: true);
            var months = new List<Ac_Period_Model>();
            for (int i = 1; i <= 12; i++)
            {
                var begin = new DateTime(2024, i, 1);
                months.Add(new Ac_Period_Model { fyear = 2024, fperiod = i, fbegin = begin, fend = begin.AddMonths(1).AddDays(-1), fday = DateTime.DaysInMonth(2024, i) });
            }

            Assert.ThrowsAny<SqlException>(() => new PeriodSet().Save(
                new AccountSettingDto { FYear = "2024", Period = "1", UserCode = "C1", FullName = "总公司", Name = "总公司" },
                new Dictionary<string, IList<Ac_Period_Model>> { ["2024"] = months }));
        }

        [Fact]
        public void ThePasswordPageRefusesAnEmptyOrUnconfirmedPasswordAndLooksASoundOneUpInTheMasterList()
        {
            using var request = new Request(loggedIn: false);
            var page = new LoginPasswordSet();
            LoginPasswordDto Dto(string newPassword, string confirm, int eid = 5, int account = 3) =>
                new LoginPasswordDto { EId = eid, AccountId = account, OrginalPassword = "123456", NewPassword = newPassword, ConfirmPassword = confirm };

            Assert.Equal("DATA_NULL", page.PasswordSave(null).Code);
            Assert.Equal("PWD_EMPTY", page.PasswordSave(Dto("", "")).Code);
            Assert.Equal("PWD_NOT_EQ", page.PasswordSave(Dto("abc123", "abc124")).Code);
            Assert.Equal("EID_ZERO", page.PasswordSave(Dto("abc123", " abc123 ", eid: 0)).Code); // confirmation compared trimmed
            Assert.Equal("ACCOUNT_ZERO", page.PasswordSave(Dto("abc123", "abc123", account: 0)).Code);

            // a sound request asks the master account list for the account's database: the connection error
            var reached = page.PasswordSave(Dto("abc123", "abc123"));
            Assert.Equal("ERROR", reached.Code);
        }
    }
}

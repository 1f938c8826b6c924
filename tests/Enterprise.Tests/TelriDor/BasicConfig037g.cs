using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Galbenia.Web;
using Galbenia.Web.Script;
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
using TelriDor.Web.BasicConfigModules.SysManage.BillConfigurations;
using TelriDor.Web.BasicConfigModules.SysManage.BillConfigurations.BillAuditConfig;
using TelriDor.Web.BasicConfigModules.SysManage.BillConfigurations.BillCodes;
using TelriDor.Web.BasicConfigModules.SysManage.BillConfigurations.DefineConfig;
using TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations;
using TelriDor.Web.Config.ControlsEx;
using TelriDor.Web.Core.Config;
using TelriDor.Web.Core.Connection;
using TelriDor.Web.FrameWorks.Application;
using TelriDor.Web.FrameWorks.Modules;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using Xunit;
using IocManager = Galbenia.Dependency.IocManager;
using LoginUserInfo = TelriDor.Web.LoginUserInfo;
using NullLogger = TelriDor.NullLogger;
using TelriDorSession = TelriDor.TelriDorSession;
using TextDefineSaver = TelriDor.Web.BasicConfigModules.SysManage.BillConfigurations.DefineConfig.TextDefine.TextDefine;

namespace Enterprise.Tests.TelriDorBasicConfig
{
    /// <summary>
    /// As the program's StartupModule, which names the basic configuration module
    /// </summary>
    [DependsOn(typeof(BasicConfigModule))]
    public class BillAndLimitConfigStartModule : AppModule { }

    /// <summary>
    /// System management's bill configurations and user limit configurations (037): the bill code setting's save,
    /// the bill options page and the audit settings list up to the SQL they send, an operator's rights read through
    /// the user limit page, behind the login; then the rules those jobs rest on.
    /// </summary>
    // alone: it sets the current request that HttpContext.Current reads and boots the modules into the shared container
    [Collection("ContentRoot")]
    public class BasicConfig037gTests
    {
        // a request whose session holds a user, as LoginService leaves it once its licence check has passed; the
        // account database is on 127.0.0.1:1, where nothing listens: a job ends at the connection error
        private sealed class LoggedIn : IDisposable
        {
            public LoggedIn()
            {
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
                SessionManager.SetLoginInfo(new LoginUserInfo { CompanyID = 7, AccountID = 3, UserID = 5, DataBase = "erp_3", IsERP = 1, IsActived = 1 });
                ConnectionUtils.AddConnection(new ConnectionConfig { ConfigId = "TelriDor_db__file0", ConnectionString = new ConnectionEntity { DBServer = "127.0.0.1,1", DBName = "fxmaster", DBUserName = "sa", DBPassword = "x" } });
                // as the start's UseSqlServer does, and its logger
                IocManager.Instance.RegisterIfNot<IConnectionStringProvider, ConnectionStringProvider>();
                IocManager.Instance.RegisterIfNot<IDbContextFactory, SqlDbContextFactory>();
                if (!IocManager.Instance.IsRegistered<ILogger>())
                    IocManager.Instance.IocContainer.Register(Castle.MicroKernel.Registration.Component.For<ILogger>().Instance(NullLogger.Instance));
            }

            public void Dispose() => ConnectionUtils.ClearConnection();
        }

        [Fact]
        public void TheModuleRegistersEachCustomFieldKindsSaverAndTheLimitColumnsControlSettings()
        {
            var ioc = IocManager.Instance;
            ioc.InstallGalbeniaWeb().InstallGalbeniaCacheService();
            var app = AppBootstrapper.Create<BillAndLimitConfigStartModule>();
            if (!ioc.IsRegistered<IDbContextFactory>()) app.UseSqlServer();
            if (!ioc.IsRegistered<ILogger>())
                ioc.IocContainer.Register(Castle.MicroKernel.Registration.Component.For<ILogger>().Instance(NullLogger.Instance));
            app.UseValidation();
            if (!ioc.IsRegistered<ITelriDorSession>()) ioc.Register<ITelriDorSession, TelriDorSession>();
            // the ERP's modules share one assembly, registered once a process: another test may have booted it
            if (!ioc.IsRegistered<IUerDefineConfigManger>()) app.Initialize();

            // the custom field page's save finds a kind's saver by the kind's name (UserDefineManger)
            Assert.IsType<TextDefineSaver>(ioc.Resolve<IUerDefineConfigManger>(DefineFiledTypeEnum.TextDefine.ToString()));
            // the limit column pages clear a user's column limits through it after their save
            Assert.NotNull(ioc.Resolve<ControlsLimitConfiguration>());
        }

        [Fact]
        public void ABillCodeSettingSavedThroughItsPageReachesTheAccountDatabase()
        {
            using var login = new LoggedIn();
            var page = new BillNumberSetting();

            Assert.ThrowsAny<SqlException>(() => page.Save(new BillCodeOptions { BillType = 11, Prefix = "XK", Code1 = "YYYY年MM月DD日" }));
            // the prefix check asks whether another bill type uses it
            Assert.ThrowsAny<SqlException>(() => page.GetBillCodePrefix(new BillCodeOptions { BillType = 11, Prefix = "XK" }));
        }

        [Fact]
        public void TheBillOptionsPageAsksTheAccountDatabaseWhetherThePaymentSettingMayChange()
        {
            using var login = new LoggedIn();

            Assert.ThrowsAny<SqlException>(() => new BillConfiguration().CheckPaymentForBill());
        }

        [Fact]
        public void TheBillAuditSettingsAreListedFromTheAccountDatabase()
        {
            using var login = new LoggedIn();
            var settings = new BillAuditConfigListDataProvider(new BillAuditConfigListPageParams());

            Assert.ThrowsAny<SqlException>(() => settings.QueryData);
        }

        [Fact]
        public void AnOperatorsRightsAreReadThroughTheUserLimitPage()
        {
            using var login = new LoggedIn();

            Assert.ThrowsAny<SqlException>(() => new UserLimitConfig().GetOperatorLimit("00002", 0));
        }

        [Fact]
        public void ANewPasswordOutsideSixToTwentyCharactersIsRefusedBeforeTheOldOneIsChecked()
        {
            using var login = new LoggedIn();
            var page = new ModifyOperatorPassword();

            // the spaces around it do not count
            var tooShort = page.ModifyPassword(new ModifyOpertorPasswordDto { EID = 5, OrgPwd = "old", NewPwd = " 12345 " });
            Assert.False(tooShort.IsSuccess());
            Assert.Equal("密码位数为6-20位", tooShort.Msg);
            Assert.False(page.ModifyPassword(new ModifyOpertorPasswordDto { EID = 5, OrgPwd = "old", NewPwd = new string('a', 21) }).IsSuccess());
            // within the bounds, the operator's old password is read from the account database
            Assert.ThrowsAny<SqlException>(() => page.ModifyPassword(new ModifyOpertorPasswordDto { EID = 5, OrgPwd = "old", NewPwd = "123456" }));
        }

        [Fact]
        public void TheBillOptionsSaveWritesOnlyTheOptionsThatNameTheirSourceUnderTheirLowerCasedNames()
        {
            var entity = new BillConfigEntity { PaymentForPtype = 1, TopBuyPriceCheck = "1", saleOrderArLimit = "0", ShowBillHeaderIds = "3,12" };

            var options = ConfigOptionsCreator.Instance.CreateConfigOptions(entity);
            var saved = options.Where(o => o.Type != FromType.Unknown).ToDictionary(o => o.ConfigKey, o => o.ConfigValue);

            Assert.Equal(new HashSet<string> { "paymentforptype", "topbuypricecheck", "lowsalepricecheck", "ifmulticode", "saleorderarlimit" }, saved.Keys.ToHashSet());
            Assert.Equal(1, saved["paymentforptype"]);
            Assert.Equal("1", saved["topbuypricecheck"]);
            // the header fields' ids are no option: Web_SaveConfig never sees them
            Assert.Equal(FromType.Unknown, options.Single(o => o.ConfigKey == "showbillheaderids").Type);
        }

        [Fact]
        public void ARangeSetToAllIsCheckedBeforeItsTransactionWhileAnotherRangesFailureComesBackAsMinusOne()
        {
            using var login = new LoggedIn();
            var ranges = new MultiLevelRangeSettingsHelper(null);

            // "all" (00000) is first checked by Web_CheckSelectLimitIsAll, outside the save's error handling
            Assert.ThrowsAny<SqlException>(() => ranges.SaveSettings(new HashObject { ["type"] = 0, ["eid"] = 5, ["typeID"] = "00000" }));
            // a single range's failure is reported to the page as -1
            Assert.Equal(-1, ranges.SaveSettings(new HashObject { ["type"] = 0, ["eid"] = 5, ["typeID"] = "00003" }));
        }
    }
}

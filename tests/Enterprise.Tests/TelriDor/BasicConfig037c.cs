using System;
using System.Collections.Generic;
using System.IO;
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
using TelriDor.Web.BasicConfigModules.Application.Dto.Ptype;
using TelriDor.Web.BasicConfigModules.Base.PriceInfo;
using TelriDor.Web.BasicConfigModules.Base.PriceStrategy.DataSources;
using TelriDor.Web.BasicConfigModules.Base.PriceStrategy.Dtos;
using TelriDor.Web.BasicConfigModules.Base.Ptype;
using TelriDor.Web.BasicConfigModules.Base.Ptype.PageRefrences;
using TelriDor.Web.BasicConfigModules.Domain.Model.Ptype;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Config;
using TelriDor.Web.Core.Connection;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.FrameWorks.Application;
using TelriDor.Web.FrameWorks.Modules;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using Galbenia.Web;
using Xunit;
using IocManager = Galbenia.Dependency.IocManager;
using LoginUserInfo = TelriDor.Web.LoginUserInfo;
using NullLogger = TelriDor.NullLogger;
using TelriDorSession = TelriDor.TelriDorSession;
using SalePriceStrategyPage = TelriDor.Web.BasicConfigModules.Base.PriceStrategy.SalePriceStrategy.SalePriceStrategy;

namespace Enterprise.Tests.TelriDorBasicConfig037c
{
    /// <summary>
    /// As the program's StartupModule, which names the core and the basic configuration modules
    /// </summary>
    [DependsOn(typeof(TorreNexCoreModule), typeof(BasicConfigModule))]
    public class PricePtypeStartModule : AppModule { }

    /// <summary>
    /// The product and price pages of the basic configuration (037 Ptype, PriceInfo, PriceStrategy): a product's
    /// save through its edit page, the price tracking options' save, the sale price order's save and its list,
    /// behind the login, up to the account database; the product's required fields and the pages' rights.
    /// </summary>
    // alone: it boots the modules into the shared container
    [Collection("ContentRoot")]
    public class BasicConfig037cTests
    {
        private static void Boot()
        {
            var ioc = IocManager.Instance;
            ioc.InstallGalbeniaWeb().InstallGalbeniaCacheService();
            var app = AppBootstrapper.Create<PricePtypeStartModule>();
            if (!ioc.IsRegistered<IDbContextFactory>()) app.UseSqlServer();
            if (!ioc.IsRegistered<ITelriDorSession>()) ioc.Register<ITelriDorSession, TelriDorSession>();
            if (!ioc.IsRegistered<ILogger>())
                ioc.IocContainer.Register(Castle.MicroKernel.Registration.Component.For<ILogger>().Instance(NullLogger.Instance));
            app.UseValidation();
            // as the program's IocStartup registers the pages' permission checks
            if (!ioc.IsRegistered<ILimitValidatorManager>()) ioc.Register<ILimitValidatorManager, LimitValidatorManager>();
            // the ERP's modules share one assembly, registered once a process: another test may have booted it
            if (!ioc.IsRegistered<PtypeLimitValidator>()) app.Initialize();
        }

        /// <summary>
        /// Behind the login: the user put into the session as LoginService does once its licence check has passed
        /// </summary>
        private static void LogIn()
        {
            var context = new DefaultHttpContext();
            var session = new DistributedSession(new MemoryDistributedCache(Options.Create(new MemoryDistributedCacheOptions())), Guid.NewGuid().ToString(), TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(1), () => true, NullLoggerFactory.Instance, true);
            context.Features.Set<ISessionFeature>(new SessionFeature { Session = session });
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

        private static SavePtypeInput Product(string userCode, string fullName) => new SavePtypeInput
        {
            Id = -1, ParId = "00001", UserCode = userCode, FullName = fullName,
            Units = new List<PTypeUnitEntity>(), EntryCodes = new Dictionary<string, MultCodeDto>(),
        };

        [Fact]
        public void AProductSavedThroughItsEditPageReachesTheAccountDatabase()
        {
            Boot();
            LogIn();
            // the page's Save web method hands the product to its app service, whose validator looks for another
            // product of the same name first; a fault in the check comes back under its own heading
            var e = Assert.ThrowsAny<Exception>(() => new PtypeEdit().Save(Product("P01", "商品甲")));
            Assert.StartsWith("商品数据校验过程：", e.Message);
        }

        [Fact]
        public void AProductWithoutNameOrWithTheSystemsCodeOrNameIsRefusedBeforeTheDatabase()
        {
            Boot();
            LogIn();
            var page = new PtypeEdit();

            var refused = page.Save(Product("P01", ""));
            Assert.Equal((-1, "名称不能为空!"), (refused.Id, refused.Message));
            refused = page.Save(Product(null, "商品甲"));
            Assert.Equal((-1, "编号不能为空!"), (refused.Id, refused.Message));
            refused = page.Save(Product("0", "商品甲"));
            Assert.Equal((-1, "与系统商品编号重复，不能输入这样的商品编号！"), (refused.Id, refused.Message));
            refused = page.Save(Product("P01", "全部商品"));
            Assert.Equal((-1, "与系统商品名称重复，不能输入这样的商品名称！"), (refused.Id, refused.Message));
        }

        [Fact]
        public void ThePriceTrackingOptionsSaveReachesTheAccountDatabase()
        {
            Boot();
            LogIn();
            // one UPDATE of Bas_PriceTrackConfig a posted option, in one transaction
            Assert.ThrowsAny<SqlException>(() => new PriceTrackOptions().Save(new Dictionary<string, object> { { "buybtypeflag", 1 } }));
        }

        [Fact]
        public void TheSalePriceOrdersSaveAndListReachTheAccountDatabase()
        {
            Boot();
            LogIn();
            Assert.ThrowsAny<SqlException>(() => new SalePriceStrategyPage().SavePriceStrategy(new List<PriceStrategyDto> { new PriceStrategyDto { PriorityOrder = 1, PriceType = "retailprice" } }));
            // the page's list runs Web_GetPriceRoles with the product tag and the use by position: their names are
            // read from the procedure first
            Assert.ThrowsAny<SqlException>(() => new SalePriceStrategyDataSourceProvider(1).GetQuery(false));
        }

        [Fact]
        public void ThePricePagesEntryAndTheProductPagesViewAreCheckedAgainstTheUsersRights()
        {
            Boot();
            LogIn();
            var rights = IocManager.Instance.Resolve<ILimitValidatorManager>();
            // a user whose rights the account database does not give is refused the price table page (its authority
            // is the entry, SaveDraft) and the product page (SeePage, the view); a right no rule names is let through
            Assert.Equal(LimitValidatorStatus.NonAuthority, rights.InvokePage(new PriceBaseData()));
            Assert.Equal(LimitValidatorStatus.NonAuthority, rights.InvokePage(new PtypeEdit()));
            Assert.True(new PriceBaseDataPageLimit().Invoke(new DefaultLimitData { LimitEnum = PriceBaseDataPagePowerItem.Import }));
        }
    }
}

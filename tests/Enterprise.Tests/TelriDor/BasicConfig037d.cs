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
using TelriDor.Web.BasicConfigModules.Application.Dto.PtypeBrand;
using TelriDor.Web.BasicConfigModules.Application.Dto.QcItem;
using TelriDor.Web.BasicConfigModules.Application.Dto.QcOption;
using TelriDor.Web.BasicConfigModules.Base.PtypeBrand;
using TelriDor.Web.BasicConfigModules.Base.PtypeBrand.DataSources;
using TelriDor.Web.BasicConfigModules.Base.PtypeBrand.PageRefrences;
using TelriDor.Web.BasicConfigModules.Base.PtypeCategory;
using TelriDor.Web.BasicConfigModules.Base.PtypeDdw.DataSources;
using TelriDor.Web.BasicConfigModules.Base.PtypeStock;
using TelriDor.Web.BasicConfigModules.Base.PtypeUnit;
using TelriDor.Web.BasicConfigModules.Base.PtypeUnit.Dtos;
using TelriDor.Web.BasicConfigModules.Base.QcItem;
using TelriDor.Web.BasicConfigModules.Base.QcOption;
using TelriDor.Web.Core.Config;
using TelriDor.Web.Core.Connection;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.FrameWorks.Application;
using TelriDor.Web.FrameWorks.Modules;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using Galbenia.Web;
using Galbenia.Web.Script;
using Xunit;
using IocManager = Galbenia.Dependency.IocManager;
using LoginUserInfo = TelriDor.Web.LoginUserInfo;
using NullLogger = TelriDor.NullLogger;
using TelriDorSession = TelriDor.TelriDorSession;

namespace Enterprise.Tests.TelriDorBasicConfig037d
{
    /// <summary>
    /// As the program's StartupModule, which names the basic configuration module
    /// </summary>
    [DependsOn(typeof(BasicConfigModule))]
    public class ProductBaseDataStartModule : AppModule { }

    /// <summary>
    /// The product base-data pages of the basic configuration (037 PtypeBrand, PtypeUnit, PtypeStock, PtypeDdw,
    /// QcItem, QcOption): a brand's save and its list, a unit's and a stock type's save, the multi-unit list, a QC
    /// item's and a QC plan's save, behind the login, up to the account database; the brand's required fields and
    /// the brand and category pages' rights.
    /// </summary>
    // alone: it boots the modules into the shared container
    [Collection("ContentRoot")]
    public class BasicConfig037dTests
    {
        private static void Boot()
        {
            var ioc = IocManager.Instance;
            ioc.InstallGalbeniaWeb().InstallGalbeniaCacheService();
            var app = AppBootstrapper.Create<ProductBaseDataStartModule>();
            if (!ioc.IsRegistered<IDbContextFactory>()) app.UseSqlServer();
            if (!ioc.IsRegistered<ITelriDorSession>()) ioc.Register<ITelriDorSession, TelriDorSession>();
            if (!ioc.IsRegistered<ILogger>())
                ioc.IocContainer.Register(Castle.MicroKernel.Registration.Component.For<ILogger>().Instance(NullLogger.Instance));
            app.UseValidation();
            // the ERP's modules share one assembly, registered once a process: another test may have booted it
            if (!ioc.IsRegistered<PtypeBrandPageLimitValidator>()) app.Initialize();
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

        [Fact]
        public void ABrandsSaveAndTheBrandListReachTheAccountDatabase()
        {
            Boot();
            LogIn();
            // a new brand passes its checks and is inserted in one transaction; the failure comes back as the result
            var saved = new PtypeBrandEdit().Save(new SavePtypeBrandInPut { Id = -1, Parid = "00000", UserCode = "B01", FullName = "品牌甲" });
            Assert.Equal(-1, saved.Id);
            Assert.Contains("SQL Server", saved.Message);
            // the list runs Web_SearchPtypeBrandLine under the parent "00000"
            Assert.ThrowsAny<SqlException>(() => new PtypeBrandLinePagerDataSource(new PtypeBrandLinePageParams()).GetQuery(false));
        }

        [Fact]
        public void ABrandWithoutNameOrCodeIsRefusedBeforeTheDatabase()
        {
            Boot();
            LogIn();
            var page = new PtypeBrandEdit();

            var refused = page.Save(new SavePtypeBrandInPut { Id = -1, UserCode = "B01", FullName = "" });
            Assert.Equal((-1, "名称不能为空!"), (refused.Id, refused.Message));
            refused = page.Save(new SavePtypeBrandInPut { Id = -1, UserCode = null, FullName = "品牌甲" });
            Assert.Equal((-1, "编号不能为空!"), (refused.Id, refused.Message));
        }

        [Fact]
        public void AUnitsSaveComesBackWithTheDatabasesFailureAsItsMessage()
        {
            Boot();
            LogIn();
            // Gp_SavePtypeUnit through the module's own container; "1" only when it ran
            var message = new PtypeUnitEdit().DoSave(new PtypeUnitDto { UId = -1, UserCode = "U01", FullName = "箱", OpType = "a" });
            Assert.Contains("SQL Server", message);
        }

        [Fact]
        public void AStockTypesSaveAndTheMultiUnitListReachTheAccountDatabase()
        {
            Boot();
            LogIn();
            // the page inserts the stock type unless its code is taken, in one statement
            Assert.ThrowsAny<SqlException>(() => new PtypeStockEdit().Save(new HashObject { ["usercode"] = "S01", ["fullname"] = "原材料", ["type"] = 1 }));
            // the multi-unit list runs Web_QueryPtypeMultiCUnit with its values by position: their names are read
            // from the procedure first
            Assert.ThrowsAny<SqlException>(() => new PTypeDdwLineDataSource(new HashObject(), null).GetQuery(false));
        }

        [Fact]
        public void AQcItemsAndAQcPlansSaveReachTheAccountDatabase()
        {
            Boot();
            LogIn();
            var saved = new QcItemEdit().Save(new SaveQcItemInput { PQID = -1, Parid = "00000", UserCode = "Q01", FullName = "外观" });
            Assert.Equal(-1, saved.Id);
            Assert.Contains("SQL Server", saved.Message);
            // the plan's check of the user's rights on the products' categories is its first SQL
            var e = Assert.ThrowsAny<Exception>(() => new QcOptionEdit().Save(new QcOptionInput { PID = "1", Details = new List<QcOptionDetails>() }));
            Assert.StartsWith("质检方案数据校验过程：", e.Message);
        }

        [Fact]
        public void TheBrandAndCategoryPagesViewIsCheckedAgainstTheUsersRights()
        {
            Boot();
            LogIn();
            // a user whose rights the account database does not give is refused the pages' view; a right no rule
            // names is let through
            Assert.False(new PtypeBrandPageLimitValidator().Invoke(new DefaultLimitData { LimitEnum = PtypeBrandPagePowerItem.SeePage }));
            Assert.True(new PtypeBrandPageLimitValidator().Invoke(new DefaultLimitData { LimitEnum = PtypeBrandPagePowerItem.Import }));
            Assert.False(new PtypeCategoryPageLimit().Invoke(new DefaultLimitData { LimitEnum = PtypeCategoryPagePowerItem.SeePage }));
            Assert.True(new PtypeCategoryPageLimit().Invoke(new DefaultLimitData { LimitEnum = PtypeCategoryPagePowerItem.Classify }));
        }
    }
}

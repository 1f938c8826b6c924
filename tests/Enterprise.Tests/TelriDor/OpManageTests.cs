using System.IO;
using System.Runtime.CompilerServices;
using Castle.DynamicProxy;
using Galbenia.Dependency;
using Galbenia.Web;
using Galbenia.Web.Script;
using GartaDor.SDK.NetFrameWork.Configurations;
using GartaDor.SDK.Validation;
using JalviTec.DogClient;
using Microsoft.AspNetCore.Http;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Caches;
using TelriDor.Web.Core.Connection;
using TelriDor.Web.FrameWorks.Application;
using TelriDor.Web.FrameWorks.Modules;
using TelriDor.Web.FrameWorks.RealTime;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Logins;
using TelriDor.Web.OpManage;
using TelriDor.Web.OpManage.AccountManagement.AccountManage.Dto;
using TelriDor.Web.OpManage.AccountManagement.AccountManage.Service;
using TelriDor.Web.OpManage.DogManagement;
using TelriDor.Web.OpManage.ModflyOperatorPassword.Dto;
using TelriDor.Web.OpManage.ModflyOperatorPassword.Dto.Validation;
using TelriDor.Web.OpManage.SystemRelated.AutoBackUp.Service;
using TelriDor.Web.OpManage.SystemRelated.EditProductInfo.Dto;
using TelriDor.Web.OpManage.SystemRelated.EditProductInfo.Service;
using Xunit;
using IocManager = Galbenia.Dependency.IocManager;
using LocalServer = Enterprise.Tests.Sdk.LocalServer;

namespace Enterprise.Tests.TelriDorOpManage
{
    internal static class NoCachedSettings
    {
        /// <summary>
        /// The ERP's settings are read through its caches, whose manager AppCache takes once, at its
        /// first use: with no database none is cached and each setting's default applies. Registered
        /// before any test runs, so no test's order decides it.
        /// </summary>
        [ModuleInitializer]
        internal static void Register()
        {
            var ioc = IocManager.Instance;
            ioc.RegisterIfNot<ITelriDorSession, TelriDorSession>();
            ioc.IocContainer.Register(Castle.MicroKernel.Registration.Component.For<ICacheDefineManager>().Instance(new ProxyGenerator().CreateInterfaceProxyWithoutTarget<ICacheDefineManager>(new OpManageTests.Answer(null))));
        }
    }

    /// <summary>
    /// As the program's StartupModule, which names the operations management's module
    /// </summary>
    [DependsOn(typeof(OpManageModule))]
    public class OpStartModule : AppModule { }

    /// <summary>
    /// The operations management (021, 022): its module's services, an account job up to its SQL, the
    /// password change's checks, the ERP login (035) up to its account database.
    /// </summary>
    // alone: it boots the modules into the shared container
    [Collection("ContentRoot")]
    public class OpManageTests
    {
        // nothing listens on 127.0.0.1:1; a job ends at the SQL Server connection error
        private const string Master = "Server=127.0.0.1,1;Database=fxmaster;User Id=sa;Password=x;Connect Timeout=1;Encrypt=false";

        internal class Answer : IInterceptor
        {
            private readonly object value;
            public Answer(object value) { this.value = value; }
            public void Intercept(IInvocation invocation) => invocation.ReturnValue = value;
        }

        internal static IDbContextFactory MasterFactory() => new SqlDbContextFactory(new ProxyGenerator().CreateInterfaceProxyWithoutTarget<IConnectionStringProvider>(new Answer(Master)));

        private static IIocManager Boot()
        {
            var ioc = IocManager.Instance;
            ioc.InstallGalbeniaWeb().InstallGalbeniaCacheService();
            var app = AppBootstrapper.Create<OpStartModule>();
            if (!ioc.IsRegistered<IDbContextFactory>()) app.UseSqlServer();
            app.UseValidation(); // as the start's IocStartup does
            ioc.RegisterIfNot<IOnlineUserManager, OnlineUserManager>(DependencyLifeStyle.Singleton);
            if (!ioc.IsRegistered<ILogger>())
                ioc.IocContainer.Register(Castle.MicroKernel.Registration.Component.For<ILogger>().Instance(NullLogger.Instance));
            app.Initialize();
            return ioc;
        }

        [Fact]
        public void TheModuleInstallsItsServicesAndMovingAnAccountSetToTheTopReachesTheMasterDatabase()
        {
            var service = Boot().Resolve<AccountManageService>(new { dbContextFacotry = MasterFactory() });

            var result = service.AccountTop(new AccountManageDto { ID = 3, DisplayOrder = "4" });

            Assert.Equal("ERROR", result.Code);
            Assert.Contains("SQL Server", result.Msg);
        }

        [Fact]
        public void ANewOperatorPasswordIsCheckedBeforeTheDatabase()
        {
            var service = Boot().Resolve<IModflyOperatorPassword>(new { dbContextFacotry = MasterFactory() });
            string Refusal(string password) => service.saveNewPwd(new ModflyOperatorPasswordDto { oldPwd = "old", newPwd1 = password, newPwd2 = password }).Msg;

            Assert.StartsWith("新密码不能包含以下字符", Refusal("abc@123"));
            Assert.StartsWith("新密码不能为连续相同的字符", Refusal("000000"));
            Assert.Equal("新密码位数为6-20位！", Refusal("ab12"));
            Assert.Equal("新密码位数为6-20位！", Refusal("abcdefghij1234567890x"));

            var passed = service.saveNewPwd(new ModflyOperatorPasswordDto { oldPwd = "old", newPwd1 = "abc123", newPwd2 = "abc123" });
            Assert.Equal("ERROR", passed.Code); // the old password is looked up in the master database, which can't be reached
        }

        [Fact]
        public void ANewPasswordUnlikeItsConfirmationIsRefusedBeforeTheDatabase()
        {
            var service = Boot().Resolve<IModflyOperatorPassword>(new { dbContextFacotry = MasterFactory() });

            var result = service.saveNewPwd(new ModflyOperatorPasswordDto { oldPwd = "old", newPwd1 = "abc123", newPwd2 = "abc124" });

            Assert.Equal("两次输入的新密码不一致！", result.Msg);
        }

        [Fact]
        public void ALogoThatIsNoPngOrJpgFileIsRefusedWhateverTypeItIsSentAs()
        {
            var file = new FormFile(new MemoryStream(), 0, 0, "loginlogoimage", "notes.txt") { Headers = new HeaderDictionary(), ContentType = "image/png" };

            var result = new SysProductInfoService().DoLoginLogoSave(new LogoImgDto { loginlogoimage = new System.Web.HttpPostedFile(file) });

            Assert.Equal("不支持的文件类型（仅支持jpg,png格式）", result.Msg);
        }

        [Fact]
        public void ABackupPlanTheServerDoesNotCreateOrDeleteIsAFailure()
        {
            Boot();
            var job = new BackUpJob(MasterFactory()) { JobName = "nightly", Path = "/tmp", Dbs = "erp_3", Ext = "bak" };

            Assert.False(new AutoBackUpDataService(MasterFactory()).AddJob(job));
            Assert.ThrowsAny<System.Data.Common.DbException>(() => job.Del());
        }

        [Fact]
        public void TheErpLoginReachesTheAccountListBeforeItsLicenceCheck()
        {
            var login = new LoginService(MasterFactory(), NullLogger.Instance, null, new OnlineUserManager(), null, null);

            var result = login.Login(new UserInput { AText = "A", Name = "u", Password = "p" });

            // the licence (dog) check follows the account database's checks, which need SQL Server
            Assert.Equal("LoginFaild", result.Code);
        }
    }

    /// <summary>
    /// The licence ("dog") pages talk to the licence client, which the licence server stand-in refuses.
    /// </summary>
    [Collection("sdk")]
    public class OpManageLicenceTests
    {
        [Fact]
        public void TheLicencePagesStatusCheckIsRefusedByTheLicenceServer()
        {
            string url = LocalServer.FreeUrl();
            using (new LicenceServer.LicenceServer(url))
            {
                Launcher.Initialization(new Configuration { HostUrl = url });
                // the master database's connection, as the program reads it from Script/acs.dat
                ConnectionUtils.AddConnection(new ConnectionConfig { ConfigId = "TelriDor_db__file0", ConnectionString = new ConnectionEntity { DBServer = "127.0.0.1,1", DBName = "fxmaster", DBUserName = "sa", DBPassword = "x" } });
                IocManager.Instance.RegisterIfNot<ISeriesSecurityManager, SeriesSecurityManager>(DependencyLifeStyle.Singleton); // as StartupModule does
                try
                {
                    var status = new dogRegister().checkDogStatus(new HashObject { ["dogNumber"] = "D0001", ["registerCode"] = "R0001", ["companyid"] = 5 });

                    Assert.Equal(403, status.Code);
                    Assert.Contains("licence refused", status.Msg);
                }
                finally
                {
                    ConnectionUtils.ClearConnection();
                }
            }
        }
    }
}

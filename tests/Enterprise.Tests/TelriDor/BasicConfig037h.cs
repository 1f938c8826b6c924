using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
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
using TelriDor.Web.BasicConfigModules.Common.Excel.Helper;
using TelriDor.Web.BasicConfigModules.SysManage.AcPeriodConfigurations;
using TelriDor.Web.BasicConfigModules.SysManage.BalanceSetting;
using TelriDor.Web.BasicConfigModules.SysManage.BillCodeSeed;
using TelriDor.Web.BasicConfigModules.SysManage.ReportConfigurations.ReportColumn;
using TelriDor.Web.Core.Config;
using TelriDor.Web.Core.Connection;
using TelriDor.Web.CoreModules.UI.Tools.Excel.PacketWholeExcel;
using TelriDor.Web.FrameWorks.Application;
using TelriDor.Web.FrameWorks.Modules;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using Xunit;
using IocManager = Galbenia.Dependency.IocManager;
using LoginUserInfo = TelriDor.Web.LoginUserInfo;
using NullLogger = TelriDor.NullLogger;
using TelriDorSession = TelriDor.TelriDorSession;
using UdColumn = TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList.UdColumn;

namespace Enterprise.Tests.TelriDorBasicConfig
{
    /// <summary>
    /// As the program's StartupModule, which names the basic configuration module
    /// </summary>
    [DependsOn(typeof(BasicConfigModule))]
    public class SysManageStartModule : AppModule { }

    /// <summary>
    /// System management and the common pages (037): the BOM template export found by its name, an account period
    /// year's save, an account set restored from a backup, the bill code seed list and the report column settings
    /// up to the SQL they send, behind the login; then the checks the period save and the restore rest on.
    /// </summary>
    // alone: it sets the current request that HttpContext.Current reads and boots the modules into the shared container
    [Collection("ContentRoot")]
    public class BasicConfig037hTests
    {
        private static IocManager Boot()
        {
            var ioc = IocManager.Instance;
            ioc.InstallGalbeniaWeb().InstallGalbeniaCacheService();
            var app = AppBootstrapper.Create<SysManageStartModule>();
            if (!ioc.IsRegistered<IDbContextFactory>()) app.UseSqlServer();
            if (!ioc.IsRegistered<ILogger>())
                ioc.IocContainer.Register(Castle.MicroKernel.Registration.Component.For<ILogger>().Instance(NullLogger.Instance));
            app.UseValidation(); // as the start's IocStartup does
            if (!ioc.IsRegistered<ITelriDorSession>()) ioc.Register<ITelriDorSession, TelriDorSession>();
            // the ERP's modules share one assembly, registered once a process: another test may have booted it
            if (!ioc.IsRegistered<IPacketAppManger>()) app.Initialize();
            return ioc;
        }

        // a request whose session holds a user, as LoginService leaves it once its licence check has passed; the
        // account database is on 127.0.0.1:1, where nothing listens: a job ends at the connection error
        private sealed class LoggedIn : IDisposable
        {
            public LoggedIn()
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
                SessionManager.SetLoginInfo(new LoginUserInfo { CompanyID = 7, AccountID = 3, UserID = 5, DataBase = "erp_3", IsERP = 1, IsActived = 1 });
                ConnectionUtils.AddConnection(new ConnectionConfig { ConfigId = "TelriDor_db__file0", ConnectionString = new ConnectionEntity { DBServer = "127.0.0.1,1", DBName = "fxmaster", DBUserName = "sa", DBPassword = "x" } });
            }

            public void Dispose() => ConnectionUtils.ClearConnection();
        }

        // the bill code seed page's list, whose query its grid runs
        private sealed class SeedList : BillCodeSeedList.BillCodeSeedDataProvider
        {
            public SeedList(BillCodeSeedPageParam argument) : base(argument) { }
            public DataTable Run() => Query();
        }

        // a year of twelve calendar months, as the period page fills it
        private static List<Ac_Period_Model> Months(int year)
        {
            var months = new List<Ac_Period_Model>();
            for (int i = 1; i <= 12; i++)
            {
                var begin = new DateTime(year, i, 1);
                var end = begin.AddMonths(1).AddDays(-1);
                months.Add(new Ac_Period_Model { fyear = year, fperiod = i, fbegin = begin, fend = end, fday = (end - begin).Days + 1 });
            }
            return months;
        }

        private static ResultInfo Save(List<Ac_Period_Model> months) => new SetAcPeriod().SaveAcPeriodNew(new AcPeriodSaveDto
        {
            fyear = 2024, fperiod = 1, naturecount = 12,
            data = new Dictionary<string, IList<Ac_Period_Model>> { ["2024"] = months },
        });

        [Fact]
        public void TheBomTemplateExportIsFoundByTheNameThePacketManagerAsksForAndRefusesAMissingTemplate()
        {
            var ioc = Boot();

            // PacketExcelManger asks for ExcelType 1013 by "STANDARADBOM_IMPORT_PacketExcel"
            var packet = ioc.Resolve<IPacketAppManger>("STANDARADBOM_IMPORT_PacketExcel");
            Assert.IsType<PacketBomAppManager>(packet);
            var result = packet.PacketExcel(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xls"), new List<UdColumn>(), Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xls"));
            Assert.Equal("ERROR", result.Code);
            Assert.Equal("文件不存在", result.Msg);
        }

        [Fact]
        public void AnAccountPeriodYearSavedThroughItsPageReachesTheAccountDatabase()
        {
            using var login = new LoggedIn();

            var result = Save(Months(2024));

            // the page reports the database's failure (the connection error) instead of a refusal of its periods
            Assert.Contains(result.Code, new[] { "DBTip", "ERROR" });
        }

        [Fact]
        public void AnAccountPeriodYearIsRefusedUnlessItsPeriodsAreNumberedInOrderWithDaysAndFollowOneAnother()
        {
            using var login = new LoggedIn();
            void Refused(Action<List<Ac_Period_Model>> spoil, string message)
            {
                var months = Months(2024);
                spoil(months);
                var result = Save(months);
                Assert.Equal("CheckNoPass", result.Code);
                Assert.Contains(message, result.Msg);
            }

            Refused(m => m[2].fday = 0, "第3行的期间天数为【0】天");
            Refused(m => m[0].fperiod = 0, "第1行没有填写会计期间");
            Refused(m => m[1].fperiod = 3, "第2行行会计期间不正确，应为2");
            Refused(m => m[4].fbegin = null, "第5行没有选择开始时间");
            Refused(m => m[4].fend = null, "第5行没有选择结束时间");
            // March beginning a day late leaves a gap after February
            Refused(m => m[2].fbegin = m[2].fbegin.Value.AddDays(1), "第3行的开始时间与上一条日期不连续");
        }

        [Fact]
        public void AnAccountSetRestoredFromABackupAsksTheDatabaseServerForTheBackupsFiles()
        {
            using var login = new LoggedIn();

            Assert.ThrowsAny<SqlException>(() => new AddAccount().AddNewAccount(new HashObject { ["edFile"] = "/backup/erp.bak", ["dbName"] = "erp_9", ["ZTCode"] = "9", ["ZTName"] = "分公司" }));
        }

        [Fact]
        public void ABackupIsRestoredOnlyFromOneBakFileOnAPlainPathUnderANameThatDoesNotBeginWithADigit()
        {
            using var login = new LoggedIn();
            var page = new AddAccount();

            Assert.True(page.DCheckInput("erp.bak", "/backup"));
            Assert.False(page.DCheckInput("erp.2024.bak", "/backup")); // one dot only
            Assert.False(page.DCheckInput("erp.zip", "/backup"));
            Assert.False(page.DCheckInput("erp.bak", "/back#up"));
            // the account set's name: a special character is flagged, and a name beginning with a digit is no
            // account set's (the display order passes over such databases)
            Assert.True(page.DCheckInputName("分公司#1"));
            Assert.False(page.DCheckInputName("分公司1"));
            Assert.True(page.IsNumber("2024账套"));
            Assert.False(page.IsNumber("账套2024"));
            Assert.False(page.IsNumber("  "));
            // a backup's size is read from the file itself
            var file = Path.GetTempFileName();
            try { Assert.False(page.IsOverLength(file)); } finally { File.Delete(file); }
        }

        [Fact]
        public void TheBillCodeSeedsAreListedFromTheAccountDatabase()
        {
            using var login = new LoggedIn();
            var list = new SeedList(new BillCodeSeedPageParam { BillTypes = "11,45", StartDate = "2024-05-01", EndDate = "2024-05-31", flowtype = 1 });

            Assert.ThrowsAny<SqlException>(() => list.Run());
        }

        [Fact]
        public void TheReportColumnSettingsAreReadByTheirProcedureFromTheAccountDatabase()
        {
            using var login = new LoggedIn();

            Assert.ThrowsAny<SqlException>(() => new DiyReportColumnConfig().BindData(1, 0));
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using Galbenia.Web;
using Galbenia.Web.Caches.Configuration;
using Galbenia.Web.Script;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Session;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using NPOI.XSSF.UserModel;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.CommonModules;
using TelriDor.Web.CommonModules.BillHelper;
using TelriDor.Web.CommonModules.CallUpStreamBill;
using TelriDor.Web.CommonModules.LoadOrderBill;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Serial;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Config;
using TelriDor.Web.Core.Connection;
using TelriDor.Web.FrameWorks.Application;
using TelriDor.Web.FrameWorks.Modules;
using TelriDor.Web.Models;
using Xunit;
using IocManager = Galbenia.Dependency.IocManager;
using LoginUserInfo = TelriDor.Web.LoginUserInfo;
using NullLogger = TelriDor.NullLogger;
using TelriDorSession = TelriDor.TelriDorSession;

namespace Enterprise.Tests.TelriDorCommonModules
{
    /// <summary>
    /// As the program's StartupModule, which depends on the core, the bill public service and the common modules
    /// </summary>
    [DependsOn(typeof(TorreNexCoreModule), typeof(TelriDorBillPublicServiceModules), typeof(CommonModule))]
    public class CommonBillsStartModule : AppModule { }

    /// <summary>
    /// The common modules' bill jobs (041: bill deletion, the call-up of upstream bills, loading order
    /// bills, serial imports), behind the login: the user is put into the session as LoginService does
    /// once its licence check has passed.
    /// </summary>
    // alone: it sets the current request that HttpContext.Current reads
    [Collection("ContentRoot")]
    public class CommonModulesBillsTests
    {
        // the account database's server, as the program reads it from Script/acs.dat; nothing listens on 127.0.0.1:1
        private static void LoggedIn()
        {
            // Every registration below is guarded because the container is shared by the whole
            // collection, and a component registered twice would clash.
            var ioc = IocManager.Instance;
            ioc.InstallGalbeniaWeb().InstallGalbeniaCacheService();
            var app = AppBootstrapper.Create<CommonBillsStartModule>();
            if (!ioc.IsRegistered<IDbContextFactory>()) app.UseSqlServer();
            if (!ioc.IsRegistered<ITelriDorSession>()) ioc.Register<ITelriDorSession, TelriDorSession>();
            if (!ioc.IsRegistered<ILogger>())
                ioc.IocContainer.Register(Castle.MicroKernel.Registration.Component.For<ILogger>().Instance(NullLogger.Instance));
            // the common module registers the accounting SDK's services once a process: another test may have booted it
            if (!ioc.IsRegistered<Tallenex.Sdk.S3.IVoucherService>()) app.Initialize();

            var context = new DefaultHttpContext();
            // The session has a new random key and an empty memory cache, with a 5-minute idle
            // timeout and a 1-minute I/O timeout, so nothing from an earlier test's login is
            // carried over.
            var session = new DistributedSession(new MemoryDistributedCache(Options.Create(new MemoryDistributedCacheOptions())), Guid.NewGuid().ToString(), TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(1), () => true, NullLoggerFactory.Instance, true);
            context.Features.Set<ISessionFeature>(new SessionFeature { Session = session });
            // HttpContextHelper is given an accessor fixed to this request, so HttpContext.Current
            // and the session resolve to it. The ephemeral protection keys live only as long as
            // the process.
            HttpContextHelper.Configure(new HttpContextAccessor { HttpContext = context }, new EphemeralDataProtectionProvider());
            // AppConfig is created once per process; its settings folder is made first, under the
            // test's base directory.
            if (AppConfig.Current == null)
            {
                Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "settings"));
                new AppConfig().Init(); // as the program's start does
            }
            // The account database name here is the one the account-level jobs select.
            SessionManager.SetLoginInfo(new LoginUserInfo { CompanyID = 7, AccountID = 3, UserID = 5, DataBase = "erp_3", IsERP = 1, IsActived = 1 });
            // The tests that add this connection remove it again with ClearConnection.
            ConnectionUtils.AddConnection(new ConnectionConfig { ConfigId = "TelriDor_db__file0", ConnectionString = new ConnectionEntity { DBServer = "127.0.0.1,1", DBName = "fxmaster", DBUserName = "sa", DBPassword = "x" } });
        }

        [Fact]
        public void CallingUpASourceBillReachesItsBillInTheAccountDatabase()
        {
            LoggedIn();
            try
            {
                // as the return and exchange bill pages resolve it (LoadSourcBill)
                var input = new CallUpSourceBillInput { BillNumberId = 9, BillType = (int)BillType.SALE_VCHTYPE, SourceBillType = (int)BillType.SALEORDER_VCHTYPE, Ids = new List<int> { 1, 2 } };
                // Castle Windsor matches the anonymous object's property name, input, to the
                // manager's constructor argument of that name.
                var callUp = IocManager.Instance.Resolve<ICallUpStreamBillManager>(new { input });

                Assert.ThrowsAny<SqlException>(() => callUp.Execute());
            }
            finally
            {
                // The connection is removed even when the assertion fails, so later tests start
                // without it.
                ConnectionUtils.ClearConnection();
            }
        }

        [Fact]
        public void ABillTypeWithoutACallUpOrUnknownCallsUpNothing()
        {
            LoggedIn();
            // With the connection already gone, any database read would fail, so a null answer
            // below shows that no query ran.
            ConnectionUtils.ClearConnection();
            ICallUpStreamDto CallUp(int billType) => IocManager.Instance.Resolve<ICallUpStreamBillManager>(new { input = new CallUpSourceBillInput { BillType = billType, SourceBillType = (int)BillType.SALEORDER_VCHTYPE } }).Execute();

            // The transfer bill has no call-up and 99999 is no known bill type, so both return
            // null instead of a provider's result.
            Assert.Null(CallUp((int)BillType.ALLOT_VCHTYPE));
            Assert.Null(CallUp(99999));
        }

        [Fact]
        public void DeletingAPostedBillReadsItsDraftStateFirst()
        {
            LoggedIn();
            try
            {
                var delete = new BillDeleteService();
                var bill = new BillDeleteService.BillAuditDeletePageParam { BillNumberId = 9, BillType = BillType.SALE_VCHTYPE, BillCode = "XS-1", Draft = 0 };

                // Draft 0 marks a posted bill; the delete first reads its draft state from the
                // database and ends at the connection error.
                Assert.ThrowsAny<SqlException>(() => delete.DoDeleteBillAction(bill, 5));
                // an opening bill needs its own right, off for this user
                bill.IsIni = 1;
                // An opening bill is refused by the rights check before the database, and the
                // refusal is the first entry in Errors.
                Assert.Equal("没有“允许删除期初单据”的权限，不能删除期初单据！", delete.DoDeleteBillAction(bill, 5).Errors[0].ErrorMessage);
                // the app's delete answers the same refusal
                Assert.Equal("没有“允许删除期初单据”的权限，不能删除期初单据！", delete.DoDeleteBillApp(Newtonsoft.Json.JsonConvert.SerializeObject(bill), 5).Errors[0].ErrorMessage);
            }
            finally
            {
                ConnectionUtils.ClearConnection();
            }
        }

        [Fact]
        public void AnOrderIsLoadedByTheProviderOfItsKind()
        {
            LoggedIn();
            // The manager is resolved with the constructor arguments Context and pageParams. It
            // picks its provider from the pair of order type and target bill type.
            ILoadOrderBillProvider Provider(BillType order, BillType target) => IocManager.Instance
                .Resolve<ILoadOrderBillManager>(new { Context = new ScriptContext(null), pageParams = new LoadOrderBillPageParam { OrderBillType = order, BillType = target } }).CreateProvider();

            Assert.IsType<BuyOrderAsPQLoadBillProvider>(Provider(BillType.BUYORDER_VCHTYPE, BillType.BUY_PQSENDBILL_VCHTYPE));
            Assert.IsType<BuyOrderAsLoadBillProvider>(Provider(BillType.BUYORDER_VCHTYPE, BillType.BUY_VCHTYPE));
            Assert.IsType<SaleOrderAsLoadBillProvider>(Provider(BillType.SALEORDER_VCHTYPE, BillType.SALE_VCHTYPE));
            // No provider exists for loading a transfer application into a transfer bill, so
            // CreateProvider answers null.
            Assert.Null(Provider(BillType.ALLOT_APPLY_VCHTYPE, BillType.ALLOT_VCHTYPE));
        }

        private static SerialMultInput.FileInfo Upload(string name, params string[][] rows)
        {
            var book = new XSSFWorkbook();
            // The sheet is named as the serial template names it. Each string in rows becomes one
            // cell of one row, the first row being the header.
            var sheet = book.CreateSheet("序列号");
            for (int r = 0; r < rows.Length; r++)
            {
                var row = sheet.CreateRow(r);
                for (int c = 0; c < rows[r].Length; c++)
                    row.CreateCell(c).SetCellValue(rows[r][c]);
            }
            var stream = new MemoryStream();
            // The stream stays open after writing, and is rewound so the posted file is read from
            // its first byte.
            book.Write(stream, true);
            stream.Position = 0;
            // The file name carries the extension that GetFileContent uses to decide whether it
            // can read the upload.
            return new SerialMultInput.FileInfo { File = new System.Web.HttpPostedFile(new FormFile(stream, 0, stream.Length, "file", name)) };
        }

        [Fact]
        public void SerialsAreReadFromTheirTemplateAndAChangedTemplateIsRefused()
        {
            LoggedIn();
            var page = new SerialMultInput();

            var serials = page.GetFileContent(Upload("serials.xlsx", new[] { "序列号", "备注1", "备注2" }, new[] { "SN-001", "蓝", "" }, new[] { "SN-002", "", "返修" }));
            // The three template headers are mapped to the column names serial, remarks1 and
            // remarks2.
            Assert.Equal(new[] { "serial", "remarks1", "remarks2" }, new[] { serials.Columns[0].ColumnName, serials.Columns[1].ColumnName, serials.Columns[2].ColumnName });
            Assert.Equal(("SN-001", "蓝", "SN-002", "返修"), (serials.Rows[0]["serial"], serials.Rows[0]["remarks1"], serials.Rows[1]["serial"], serials.Rows[1]["remarks2"]));

            // A renamed header and a missing third column are both refused with the
            // template-mismatch message.
            Assert.Equal("模板不匹配，请不要修改模板样式", Assert.Throws<Exception>(() => page.GetFileContent(Upload("serials.xlsx", new[] { "序列号", "备注", "备注2" }))).Message);
            Assert.Equal("模板不匹配，请不要修改模板样式", Assert.Throws<Exception>(() => page.GetFileContent(Upload("serials.xlsx", new[] { "序列号", "备注1" }))).Message);
            // A .csv upload is refused with NotSupportedException rather than the mismatch
            // message.
            Assert.Throws<NotSupportedException>(() => page.GetFileContent(Upload("serials.csv", new[] { "序列号" })));
        }

        [Fact]
        public void SerialsAreReadFromAnUploadWhoseExtensionIsInUpperCase()
        {
            LoggedIn();
            // An upper-case .XLSX extension is read the same way as a lower-case one.
            var serials = new SerialMultInput().GetFileContent(Upload("SERIALS.XLSX", new[] { "序列号", "备注1", "备注2" }, new[] { "SN-001", "蓝", "" }));
            Assert.Equal("SN-001", serials.Rows[0]["serial"]);
        }
    }
}

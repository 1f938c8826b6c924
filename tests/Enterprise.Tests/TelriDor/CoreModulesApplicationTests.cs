using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using Galbenia.AutoMappers;
using Galbenia.Web;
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
using TelriDor.Web.BillPublicService.RedWord;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Config;
using TelriDor.Web.Core.Connection;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyPQSendBill.Dtos;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCBill;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCBill.Dtos;
using TelriDor.Web.CoreModules.Application.Application.Expense.MoveMoneyBill;
using TelriDor.Web.CoreModules.Application.Domain.Buy.BuyPQSendBill.Domain;
using TelriDor.Web.CoreModules.Core;
using TelriDor.Web.FrameWorks.Application;
using TelriDor.Web.FrameWorks.Modules;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using Xunit;
using IocManager = Galbenia.Dependency.IocManager;
using LoginUserInfo = TelriDor.Web.LoginUserInfo;
using NullLogger = TelriDor.NullLogger;
using TelriDorSession = TelriDor.TelriDorSession;

namespace Enterprise.Tests.TelriDorCoreModules
{
    /// <summary>
    /// As the program's StartupModule, which names the core modules' module, with the domain module beside it
    /// </summary>
    [DependsOn(typeof(AppCoreModule), typeof(AppCoreDomainModule))]
    public class CoreApplicationStartModule : AppModule { }

    /// <summary>
    /// The core modules' own bill services (044 Application/Application, Domain, Entitys and the
    /// modules): the module chain and the bill-type names the services are resolved by, a transfer
    /// bill's load and red word, and a quality bill's save with its failed rows, behind the login: the
    /// user is put into the session as LoginService does once its licence check has passed.
    /// </summary>
    // alone: it boots the modules into the shared container and sets the current request
    [Collection("ContentRoot")]
    public class CoreModulesApplicationTests
    {
        private class Recorder : ILogger
        {
            public Exception Error;
            public bool IsEnabeld(LogLevel level) => true;
            public string Log(LogLevel level, LogData logData) => string.Empty;
            public string Log(LogLevel level, string msg, Exception e) { Error = e; return "1"; }
        }

        private static IocManager Boot()
        {
            var ioc = IocManager.Instance;
            ioc.InstallGalbeniaWeb().InstallGalbeniaCacheService();
            var app = AppBootstrapper.Create<CoreApplicationStartModule>();
            if (!ioc.IsRegistered<IDbContextFactory>()) app.UseSqlServer();
            app.UseValidation(); // as the start's IocStartup does
            if (!ioc.IsRegistered<ITelriDorSession>()) ioc.Register<ITelriDorSession, TelriDorSession>();
            if (!ioc.IsRegistered<ILogger>())
                ioc.IocContainer.Register(Castle.MicroKernel.Registration.Component.For<ILogger>().Instance(NullLogger.Instance));
            // AppCoreModule's chain brings in the common module, which registers the accounting SDK's services once a process
            if (!ioc.IsRegistered<Tallenex.Sdk.S3.IVoucherService>()) app.Initialize();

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
            return ioc;
        }

        [Fact]
        public void TheModulesInstallAsTheirChainsSayAndATransferBillFoundByItsBillTypesNameReachesItsDatabase()
        {
            var ioc = Boot();
            try
            {
                // AppCoreModule depends on the common module, whose accounting services the bills' posting calls
                Assert.True(ioc.IsRegistered<Tallenex.Sdk.S3.IVoucherService>());
                // red word and bill deletion take a bill's service by its bill type's name
                var redWord = ioc.Resolve<IBillRedWordBaseAppService>(BillType.MONEY_CHANGE_VCHTYPE.ToString());
                Assert.IsAssignableFrom<IMoveMoneyBillAppService>(redWord);

                Assert.ThrowsAny<SqlException>(() => ((IMoveMoneyBillAppService)redWord).LoadBill(9));
                // its red word first asks the master database whether the account set is active, and takes no answer for no
                var refusal = Assert.Throws<BillHandleResultException>(() => redWord.RedWord(new RedWordPageParams { BillnumberId = 9, BillType = BillType.MONEY_CHANGE_VCHTYPE }));
                Assert.Equal("您的账套没有被激活，不允许红冲，请确认后重试！", refusal.HandleResult.Message);
            }
            finally
            {
                ConnectionUtils.ClearConnection();
            }
        }

        [Fact]
        public void AQualityBillsSaveSumsItsFailedRowsByKindAndReachesTheDatabase()
        {
            var ioc = Boot();
            try
            {
                var service = ioc.Resolve<BuyQCBillAppService>();
                var log = new Recorder();
                service.Logger = log;
                var input = new BuyQCBillInput
                {
                    BillType = BillType.BUY_QCBILL_VCHTYPE,
                    BillCode = "ZJ-1",
                    Comment = "到货验货",
                    Details =
                    {
                        new BuyQCBillInputDetail { __RowIndex = 0, RelativeRowID = "a", FullName = "钢板", Qty = 10, QualifiedQty = 6 },
                        new BuyQCBillInputDetail { __RowIndex = 1, RelativeRowID = "b", FullName = "螺栓", Qty = 5, QualifiedQty = 3 },
                    },
                    QCFailDetails =
                    {
                        new BuyQCFailInputBillDetail { RelativeRowID = "a", FailType = (int)QCFailType.Concession, Qty = 3 },
                        new BuyQCFailInputBillDetail { RelativeRowID = "a", FailType = (int)QCFailType.UnQuanlified, Qty = 1 },
                        new BuyQCFailInputBillDetail { RelativeRowID = "b", FailType = (int)QCFailType.UnQuanlified, Qty = 2 },
                    },
                };

                var result = service.Save(input);

                Assert.StartsWith("单据保存失败！", result.Errors[0].ErrorMessage);
                Assert.IsType<SqlException>(log.Error);
                // each row takes its own failed rows: let through on concession, or rejected
                Assert.Equal(new[] { 3m, 0m }, new[] { input.Details[0].ConcessionQty, input.Details[1].ConcessionQty });
                Assert.Equal(new[] { 1m, 2m }, new[] { input.Details[0].RejectQty, input.Details[1].RejectQty });
                Assert.Equal(6m, input.FailQty);
                Assert.Equal(9m, input.QualifiedQty);
            }
            finally
            {
                ConnectionUtils.ClearConnection();
            }
        }

        [Fact]
        public void ABillsRowsKeepTheOrderTheyWereEnteredInOnTheirWayToTheEntity()
        {
            var mapper = Boot().Resolve<IGalbeniaObjectMapper>();
            var input = new BuyPQSendBillInput
            {
                BillCode = "SJ-1",
                Details = { new BuyPQSendBillInputDetail { __RowIndex = 2, Qty = 1 }, new BuyPQSendBillInputDetail { __RowIndex = 5, Qty = 4 } },
            };

            var entity = mapper.Map<BuyPQSendBillEntity>(input);

            Assert.Equal("SJ-1", entity.BillCode);
            Assert.Equal(new[] { 2, 5 }, new[] { entity.Details[0].ShowOrder, entity.Details[1].ShowOrder });
            Assert.Equal(4m, entity.Details[1].Qty);
        }
    }
}

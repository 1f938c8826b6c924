using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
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
using TelriDor.Web.Caches;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Config;
using TelriDor.Web.Core.Connection;
using TelriDor.Web.FrameWorks.Application;
using TelriDor.Web.FrameWorks.Modules;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Manufacture;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.InDto;
using TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.Validation;
using TelriDor.Web.Manufacture.Core.Application.Base.SubstituteMaterials.Dto.InDto;
using TelriDor.Web.Manufacture.Core.Application.Base.SubstituteMaterials.Dto.Validation;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterial;
using TelriDor.Web.Manufacture.Core.Application.SubcontractBack.Dtos.Save;
using TelriDor.Web.Models;
using Galbenia.Web;
using Xunit;
using IocManager = Galbenia.Dependency.IocManager;
using NullLogger = TelriDor.NullLogger;
using LoginUserInfo = TelriDor.Web.LoginUserInfo;
using TelriDorSession = TelriDor.TelriDorSession;
using IDbHelperCreator = Galbenia.Web.Script.IDbHelperCreator;

namespace Enterprise.Tests.TelriDorManufacture048a
{
    /// <summary>
    /// As the program's StartupModule names the manufacture pages' module, which depends on the core
    /// </summary>
    [DependsOn(typeof(ManufactureModule))]
    public class Manufacture048aStartModule : AppModule { }

    /// <summary>
    /// The self-made and subcontract bill managers of 049 (a material bill's and a subcontract return
    /// bill's save, as their pages hand them over, up to the SQL they send); the rules the BOM's and the
    /// substitute materials' saves check before the database.
    /// </summary>
    // alone: it boots the modules into the shared container and sets the current request
    [Collection("ContentRoot")]
    public class Manufacture048a
    {
        private class NothingCached : IInterceptor
        {
            public void Intercept(IInvocation invocation) => invocation.ReturnValue = null;
        }

        /// <summary>the exceptions a manager logs while it turns them into the page's answer</summary>
        private class Logged : ILogger
        {
            public readonly List<Exception> Errors = new List<Exception>();
            public bool IsEnabeld(LogLevel level) => true;
            public string Log(LogLevel level, LogData logData) => "1";
            public string Log(LogLevel level, string msg, Exception e) { if (e != null) Errors.Add(e); return "1"; }
        }

        private static IocManager LoggedIn()
        {
            var ioc = IocManager.Instance;
            ioc.InstallGalbeniaWeb().InstallGalbeniaCacheService();
            var app = AppBootstrapper.Create<Manufacture048aStartModule>();
            if (!ioc.IsRegistered<IDbContextFactory>()) app.UseSqlServer();
            if (!ioc.IsRegistered<ITelriDorSession>()) ioc.Register<ITelriDorSession, TelriDorSession>();
            if (!ioc.IsRegistered<IDbHelperCreator>()) ioc.Register<IDbHelperCreator, SessionDbHelperCreator>();
            // the user settings come from the account database's caches, which are not there: every setting is off
            if (!ioc.IsRegistered<ICacheDefineManager>())
                ioc.IocContainer.Register(Castle.MicroKernel.Registration.Component.For<ICacheDefineManager>().Instance(new ProxyGenerator().CreateInterfaceProxyWithoutTarget<ICacheDefineManager>(new NothingCached())));
            if (!ioc.IsRegistered<ILogger>())
                ioc.IocContainer.Register(Castle.MicroKernel.Registration.Component.For<ILogger>().Instance(NullLogger.Instance));
            app.UseValidation();
            // the ERP's modules share one assembly, registered once a process: another test may have booted it
            if (!ioc.IsRegistered<ISelfMadeBillManager>()) app.Initialize();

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
            // the account database's server; nothing listens on 127.0.0.1:1
            ConnectionUtils.AddConnection(new ConnectionConfig { ConfigId = "TelriDor_db__file0", ConnectionString = new ConnectionEntity { DBServer = "127.0.0.1,1", DBName = "fxmaster", DBUserName = "sa", DBPassword = "x" } });
            return ioc;
        }

        private static bool ReachedTheDatabase(Logged log) =>
            log.Errors.Any(e => { for (var x = e; x != null; x = x.InnerException) if (x is DbException) return true; return false; });

        [Fact]
        public void ASelfMadeMaterialBillsSaveThroughItsManagerReachesTheDatabase()
        {
            var ioc = LoggedIn();
            try
            {
                // the material bill page hands the bill to the self-made manager, which finds its app service by the bill type's name
                var manager = (SelfMadeBillManager)ioc.Resolve<ISelfMadeBillManager>();
                var log = new Logged();
                manager.Logger = log;
                var bill = new SelfMadeMaterialBillIndexDto
                {
                    BillCode = "ZL-001", BillDate = "2026-12-13", SID = 1, EID = 1, DID = 1, Maker = 1, WInID = 1, KOutID = 1,
                    Products = new List<SelfMadeMaterialBill_Product_SaveDto>(),
                    Details = new List<SelfMadeMaterialBillDetailDto> { new SelfMadeMaterialBillDetailDto { PID = 11, UID = 1, Qty = 2m, UserCode = "M01", FullName = "钢板" } }
                };

                var result = manager.Save(new DefaultBillObjectMapper<SelfMadeMaterialBillIndexDto>(bill, BillType.SELFMADE_MATERIALBILL_VCHTYPE));

                Assert.NotEqual(BillHandleState.Success, result.Result.State);
                Assert.True(ReachedTheDatabase(log));
            }
            finally
            {
                ConnectionUtils.ClearConnection();
            }
        }

        [Fact]
        public void ASubcontractReturnBillsSaveThroughItsManagerReachesTheDatabase()
        {
            var ioc = LoggedIn();
            try
            {
                // the subcontract return page saves through the subcontract manager, as the self-made pages do through theirs
                var manager = (SubcontractBillManager)ioc.Resolve<ISubcontractBillManager>();
                var log = new Logged();
                manager.Logger = log;
                var bill = new SubcontractBackBillIndex_SaveDto
                {
                    BillCode = "WT-001", BillDate = "2026-12-13", SID = 1, EID = 1, DID = 1, BID = 1, Maker = 1, KOutID = 1,
                    Products = new List<SubcontractBackBill_Product_SaveDto>(),
                    Details = new List<SubcontractBackBill_Material_SaveDto>()
                };

                var result = manager.Save(new DefaultBillObjectMapper<SubcontractBackBillIndex_SaveDto>(bill, BillType.SUBCONTRACT_BACKBILL_VCHTYPE));

                Assert.NotEqual(BillHandleState.Success, result.Result.State);
                Assert.True(ReachedTheDatabase(log));
            }
            finally
            {
                ConnectionUtils.ClearConnection();
            }
        }

        [Fact]
        public void ABomIsNotSavedWithoutItsCodeAndNameButAnAuditOfAnUnauditedBomIsNotChecked()
        {
            var validator = new BomIndexValidator();

            Assert.Equal("BOM编号不能为空!", validator.Validate(new BomIndexInPutDto { BomName = "主板" }).Single().ErrorMessage);
            var noName = validator.Validate(new BomIndexInPutDto { BomCode = "B01" }).Single();
            Assert.Equal("BOM名称不能为空!", noName.ErrorMessage);
            Assert.Equal("bomname", noName.MemberNames.Single());
            // an audit request (SaveOrAudit 1) of a bill not yet audited skips the save checks
            Assert.Null(validator.Validate(new BomIndexInPutDto { SaveOrAudit = 1 }));
        }

        [Fact]
        public void SubstituteMaterialsNeedTheirQuantitiesAndOneRowAPriorityOnTheSubstituteGrid()
        {
            var validator = new SubstituteMaterialsDetailValidator();
            SubstituteMaterialsDetailInPutDto Row(int index, int priority, decimal originalQty = 1m) =>
                new SubstituteMaterialsDetailInPutDto { __RowIndex = index, SubstitutePid = 20 + index, SubstituteQty = 1m, OriginalQty = originalQty, Priority = priority };

            var none = (GridIDBinderValidationResult)validator.Validate(new SubstituteMaterialsInPutDto { Detail = new List<SubstituteMaterialsDetailInPutDto>() }).Single();
            Assert.Equal("请选择替代料", none.ErrorMessage);
            Assert.Equal("gridsubstitute", none.GridID);

            var noOriginal = validator.Validate(new SubstituteMaterialsInPutDto { Detail = new List<SubstituteMaterialsDetailInPutDto> { Row(0, 1, 0m) } }).Single();
            Assert.Equal("替代物料表体中第1行原物料用量没有填写", noOriginal.ErrorMessage);

            // priorities 1, 2, 2: the second row is the first one that shares its priority
            var twice = validator.Validate(new SubstituteMaterialsInPutDto { Detail = new List<SubstituteMaterialsDetailInPutDto> { Row(0, 1), Row(1, 2), Row(2, 2) } }).Single();
            Assert.Equal("替代物料表体中第2行优先级已经存在，请重新填写", twice.ErrorMessage);
            Assert.Null(validator.Validate(new SubstituteMaterialsInPutDto { Detail = new List<SubstituteMaterialsDetailInPutDto> { Row(0, 1), Row(1, 2) } }));
        }
    }
}

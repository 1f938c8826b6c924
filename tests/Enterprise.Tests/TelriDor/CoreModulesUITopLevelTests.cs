using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules;
using TelriDor.Web.Core.Connection;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.CoreModules.Core;
using TelriDor.Web.CoreModules.UI;
using TelriDor.Web.CoreModules.UI.Tools.AuditCheck;
using TelriDor.Web.CoreModules.UI.Tools.AuditCheck.saleBill;
using TelriDor.Web.FrameWorks.Application;
using TelriDor.Web.FrameWorks.Modules;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using Galbenia.Web;
using Xunit;
using VoucherPrint = TelriDor.Web.CoreModules.UI.Tools.BacthPrint.BacthPrintLicenceHelper;
using IocManager = Galbenia.Dependency.IocManager;
using NullLogger = TelriDor.NullLogger;
using TelriDorSession = TelriDor.TelriDorSession;

namespace Enterprise.Tests.TelriDorCoreModulesUI
{
    /// <summary>
    /// As the program's StartupModule names the pages' module, with the domain module beside it
    /// </summary>
    [DependsOn(typeof(AppCoreUIModule), typeof(AppCoreDomainModule))]
    public class CoreUIStartModule : AppModule { }

    /// <summary>
    /// The core modules' pages (045): their module as the program installs it, and the batch audit
    /// of the bill lists (Tools/AuditCheck), which takes each bill to the check its kind registers.
    /// </summary>
    // alone: it boots the modules into the shared container
    [Collection("ContentRoot")]
    public class CoreModulesUITopLevelTests
    {
        // nothing listens on 127.0.0.1:1; a job ends at the SQL Server connection error
        private static IDbContext Context() => new DbContext("Server=127.0.0.1,1;Database=erp;User Id=sa;Password=x;Connect Timeout=1;Encrypt=false");

        private static IocManager Boot()
        {
            var ioc = IocManager.Instance;
            ioc.InstallGalbeniaWeb().InstallGalbeniaCacheService();
            var app = AppBootstrapper.Create<CoreUIStartModule>();
            if (!ioc.IsRegistered<IDbContextFactory>()) app.UseSqlServer();
            if (!ioc.IsRegistered<ITelriDorSession>()) ioc.Register<ITelriDorSession, TelriDorSession>();
            if (!ioc.IsRegistered<ILogger>())
                ioc.IocContainer.Register(Castle.MicroKernel.Registration.Component.For<ILogger>().Instance(NullLogger.Instance));
            app.UseValidation();
            // the ERP's modules share one assembly, registered once a process: another test may have booted it
            if (!ioc.IsRegistered<ICommonBasInfoManger>())
            {
                app.Initialize();
                // each module after those its DependsOn names: the common modules, the bill core, then its pages
                var order = app.Modules.Select(m => m.GetType()).ToList();
                Assert.True(order.IndexOf(typeof(CommonModule)) < order.IndexOf(typeof(AppCoreModule)));
                Assert.True(order.IndexOf(typeof(AppCoreModule)) < order.IndexOf(typeof(AppCoreUIModule)));
            }
            return ioc;
        }

        [Fact]
        public void ABatchAuditTakesASaleBillToItsKindsCheckWhichReadsTheBillFromTheAccountDatabase()
        {
            var ioc = Boot();
            // the list pages' batch audit resolves the check by the bill kind's name
            var check = ioc.Resolve<ICheckBasInfoAppProvider>(BillType.SALE_VCHTYPE + "_AUDIT");
            Assert.IsType<BasSaleBillCheckService>(check);
            Assert.ThrowsAny<SqlException>(() => check.CheckBacthAduit(9, (int)BillType.SALE_VCHTYPE, Context()));

            // through the manager the list pages call, a bill whose check fails is refused by its code
            var refusal = ioc.Resolve<ICommonBasInfoManger>().BacthAduitBill(9, (int)BillType.SALE_VCHTYPE, "XS-1", Context());
            Assert.False(refusal.Issuccess);
            Assert.Equal("【XS-1】：该单据不存在审核内容！", refusal.Message);
        }

        [Fact]
        public void ABillIsSubmittedForAuditOnlyWhenNotWaitingPassedOrInAudit()
        {
            var check = new CommonCheckAudit();
            string Refusal(IfAuditStatus state) => check.CheckAuditStutas("XS-1", (int)state, out var message) ? null : message;
            Assert.Equal("【XS-1】：已经是待审核单据，无需提交审核！", Refusal(IfAuditStatus.WaitAudit));
            Assert.Equal("【XS-1】：已经是审核通过单据，无需提交审核！", Refusal(IfAuditStatus.AuditedPass));
            Assert.Equal("【XS-1】：已经是审核中单据，无需提交审核！", Refusal(IfAuditStatus.Auditing));
            Assert.Null(Refusal(IfAuditStatus.TurnDown));
            Assert.Null(Refusal(IfAuditStatus.OriginalDraft));
        }

        [Fact]
        public void TheVoucherBatchPrintDataKeepsAQuotedNameInsideItsStringAndClosesItsLastColumnAndRow()
        {
            var sb = new System.Text.StringBuilder();
            var print = new VoucherPrint();
            var row = new VoucherPrint.LicencenDto { BillNumberId = 1, BFullName = "5\" pipe", CFullName = "Li" };
            print.PrintDetailFieldData(sb, print.GetHeaderFieldInfoList(1), new List<VoucherPrint.LicencenDto> { row }, null, 1);
            var text = sb.Replace("\r", "").Replace("\n", " ").ToString();
            Assert.Contains("bfullname:\"5\\\" pipe\",", text);
            Assert.Contains("dataField:\"cfullname\"}],detailData", text);
            Assert.Contains("cfullname:\"Li\"}]}}", text);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Threading;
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
using TelriDor.Web.Core.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Connection;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.CoreModules.Core;
using TelriDor.Web.FrameWorks.Application;
using TelriDor.Web.FrameWorks.Modules;
using TelriDor.Web.Manufacture.Core;
using TelriDor.Web.Manufacture.Core.Application.SelfMadePlan;
using TelriDor.Web.Manufacture.Core.Application.SelfMadePQSend;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeQC;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeQCReject.Dtos;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Application.SubcontractPQSend.Dtos.Save;
using TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeQCBill.SearchSelfMadeQCBill;
using TelriDor.Web.Models;
using Xunit;
using Enterprise.Tests.TelriDorBasicConfig;
using IocManager = Galbenia.Dependency.IocManager;
using SelfMadePQSendBillPage = TelriDor.Web.Manufacture.SelfMade.SelfMadePQSendBill.SelfMadePQSendBill;
using SelfMadeQCBillPage = TelriDor.Web.Manufacture.SelfMade.SelfMadeQCBill.SelfMadeQCBill;
using SubcontractPQSendBillPage = TelriDor.Web.Manufacture.Subcontract.SubcontractPQSendBill.SubcontractPQSendBill;

namespace Enterprise.Tests.TelriDorManufacture
{
    /// <summary>
    /// The self-made plan and QC bills (049 Application/SelfMadePlan, SelfMadeQC): a plan's save and a
    /// QC bill's save through their managers up to the database they send to, behind the login: the
    /// user is put into the session as LoginService does once its licence check has passed; the rights the
    /// self-made and subcontract inspection send and QC bill pages' audits and reverse audits ask for; the QC
    /// page's bill type.
    /// </summary>
    // alone: it boots the modules into the shared container and sets the current request
    [Collection("ContentRoot")]
    public class ManufacturePlanAndQcTests
    {
        [Fact]
        public void APlansSaveTotalsItsRowsStampsThemWithTheHeaderAndReachesTheDatabase()
        {
            using var login = BasicConfigBoot.LoggedIn();
            var ioc = IocManager.Instance;
                        var service = ioc.Resolve<SelfMadePlanAppService>();
            // a bill saved before keeps its maker, so the maker's name is not looked up ahead of the save
            var input = new SelfMadePlanOrderIndexDto
            {
                BillNumberID = 9,
                BillType = BillType.SELFMADE_PLAYBILL_VCHTYPE,
                BillCode = "JH-1",
                Comment = "月计划",
                SID = 4,
                Details = new List<SelfMadePlanBillDetailDto>
                {
                    new SelfMadePlanBillDetailDto { __RowIndex = 0, FullName = "机箱", Qty = 12 },
                    new SelfMadePlanBillDetailDto { __RowIndex = 1, FullName = "面板", Qty = 3.5m },
                },
            };

            Assert.ThrowsAny<SqlException>(() => service.Save(input));

            Assert.Equal(15.5m, input.TotalQty);
            Assert.All(input.Details, d => Assert.Equal((BillType.SELFMADE_PLAYBILL_VCHTYPE, 4), (d.BillType, d.SID)));
        }

        [Fact]
        public void AQCBillsSaveSumsItsFailedRowsIntoConcessionRejectAndScrapAndReachesTheDatabase()
        {
            using var login = BasicConfigBoot.LoggedIn();
            var ioc = IocManager.Instance;
                        var service = ioc.Resolve<SelfMadeQCBillAppService>();
            var input = new SelfMadeQCBill_SaveDto
            {
                BillNumberID = 9,
                BillType = BillType.SELFMADE_QCBILL_VCHTYPE,
                BillCode = "ZJ-1",
                Comment = "完工检验",
                Details =
                {
                    new SelfMadeQCBillDetail_SaveDto { __RowIndex = 0, RelativeRowID = "a", FullName = "机箱", Qty = 10, QualifiedQty = 4 },
                    new SelfMadeQCBillDetail_SaveDto { __RowIndex = 1, RelativeRowID = "b", FullName = "面板", Qty = 5, QualifiedQty = 3 },
                },
                QCFailDetails =
                {
                    new SelfMadeQCFailInputBillDetail { RelativeRowID = "a", FailType = (int)QCFailType.Concession, Qty = 3 },
                    new SelfMadeQCFailInputBillDetail { RelativeRowID = "a", FailType = (int)QCFailType.UnQuanlified, Qty = 1 },
                    new SelfMadeQCFailInputBillDetail { RelativeRowID = "a", FailType = (int)QCFailType.Scrap, Qty = 2 },
                    new SelfMadeQCFailInputBillDetail { RelativeRowID = "b", FailType = (int)QCFailType.Scrap, Qty = 2 },
                },
            };

            Assert.ThrowsAny<SqlException>(() => service.Save(input));

            // each row takes its own failed rows: let through on concession, rejected, or scrapped (FailType 2)
            Assert.Equal(new[] { 3m, 0m }, new[] { input.Details[0].ConcessionQty, input.Details[1].ConcessionQty });
            Assert.Equal(new[] { 1m, 0m }, new[] { input.Details[0].RejectQty, input.Details[1].RejectQty });
            Assert.Equal(new[] { 2m, 2m }, new[] { input.Details[0].TrashQty, input.Details[1].TrashQty });
            Assert.Equal((decimal?)8m, input.FailQty);
            Assert.Equal((decimal?)7m, input.QualifiedQty);
        }

        [Fact]
        public void TheQCBillPagesBillTypeNamesTheServiceThatSavesItsBills()
        {
            using var login = BasicConfigBoot.LoggedIn();
            // the page's new and loaded bills carry its bill type, by whose name the self-made bill manager finds the
            // service that saves them: the QC bill's own, not the inspection send bill's
            var billType = new SelfMadeQCBillPage().BillTypes;
            using var saver = IocManager.Instance.ResolveAsDisposable<ISaveBillAppProvider<SelfMadeQCBill_SaveDto>>(billType.ToString());
            Assert.IsType<SelfMadeQCBillAppService>(saver.Object);
        }

        [Fact]
        public void TheInspectionSendAndQCBillsAuditsAreCheckedAgainstTheUsersSaveAndModifyRights()
        {
            using var login = BasicConfigBoot.LoggedIn();
            var rights = IocManager.Instance.Resolve<ILimitValidatorManager>();
            // each page's Audit web method saves the bill as its Save does, under the same method authority
            // (SaveDraft): a new bill asks the entry right, which the account database does not give this user
            Assert.Equal(LimitValidatorStatus.NonAuthority, rights.InvokeMethod(new SelfMadePQSendBillPage(),
                typeof(SelfMadePQSendBillPage).GetMethod("Audit"), new object[] { new SelfMadePQSendBill_SaveDto { BillNumberID = -1 } }));
            Assert.Equal(LimitValidatorStatus.NonAuthority, rights.InvokeMethod(new SelfMadeQCBillPage(),
                typeof(SelfMadeQCBillPage).GetMethod("Audit"), new object[] { new SelfMadeQCBill_SaveDto { BillNumberID = -1 } }));
            // each reverse audit asks the modify right, as the purchase QC bill's does
            Assert.Equal(LimitValidatorStatus.NonAuthority, rights.InvokeMethod(new SelfMadePQSendBillPage(),
                typeof(SelfMadePQSendBillPage).GetMethod("ReverseAudit"), new object[] { 9L, BillType.SELFMADE_PQSENDBILL_VCHTYPE }));
            Assert.Equal(LimitValidatorStatus.NonAuthority, rights.InvokeMethod(new SelfMadeQCBillPage(),
                typeof(SelfMadeQCBillPage).GetMethod("ReverseAudit"), new object[] { 9L, BillType.SELFMADE_QCBILL_VCHTYPE }));
            // the subcontract inspection send bill's audit and reverse audit ask the same rights of its own page
            Assert.Equal(LimitValidatorStatus.NonAuthority, rights.InvokeMethod(new SubcontractPQSendBillPage(),
                typeof(SubcontractPQSendBillPage).GetMethod("Audit"), new object[] { new SubcontractPQSendBill_SaveDto { BillNumberID = -1 } }));
            Assert.Equal(LimitValidatorStatus.NonAuthority, rights.InvokeMethod(new SubcontractPQSendBillPage(),
                typeof(SubcontractPQSendBillPage).GetMethod("ReverseAudit"), new object[] { 9L, BillType.SUBCONTRACT_PQSENDBILL_VCHTYPE }));
        }

        [Fact]
        public void TheQCSearchsGenerationLockIsFreeAgainWhenSavingTheLastUsedConditionsFails()
        {
            using var login = BasicConfigBoot.LoggedIn();
            var page = new SearchSelfMadeQCBill();
            // the conditions are saved to the database after the generation, and that save fails
            Assert.ThrowsAny<SqlException>(() => page.AutoGenSelfMadeReceiveBill(new GenSelfMadeReceiveBillInput { Record = true }));

            // the next request, on another thread, takes the shared lock instead of timing out on it
            List<GenBillOutputPro> next = null;
            var other = new Thread(() => next = page.AutoGenSelfMadeRejectBill(new GenSelfMadeQCRejectBillInput()));
            other.Start();
            other.Join();
            Assert.DoesNotContain(next, o => o.data == "获取锁失败，请重新选择后重试");
        }
    }
}

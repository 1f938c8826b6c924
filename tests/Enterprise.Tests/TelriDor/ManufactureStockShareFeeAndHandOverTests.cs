/*
 * Drives the manufacture bills' save and validation paths through their real services and
 * validators. Castle proxies built with Answer stand in for the reference validators, and each
 * returns an empty result list, so only the bill's own rules can fail. Context gives a database
 * context whose connection cannot succeed, so any step that reaches SQL ends in a SqlException or
 * a refusal. Tests that need the program's container first log in through BasicConfigBoot, and the
 * login stays active until the method ends. The collection attribute keeps these tests from
 * running alongside others that boot modules into the same static container.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data.SqlClient;
using Castle.DynamicProxy;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Connection;
using TelriDor.Web.FrameWorks.Application;
using TelriDor.Web.FrameWorks.Modules;
using TelriDor.Web.CommonModules.Validation.wtype;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Manufacture.Core;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeHandOver;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeHandOver.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeShareFee;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeShareFee.Dto.InDto;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeShareFee.Validator;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeStock;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeStock.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeStockCheck;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTicket;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadeStockCheckIndex;
using TelriDor.Web.Manufacture.Core.Entitys;
using TelriDor.Web.Models;
using Galbenia.Web;
using Xunit;
using Enterprise.Tests.TelriDorBasicConfig;
using IocManager = Galbenia.Dependency.IocManager;

namespace Enterprise.Tests.TelriDorManufacture
{
    /// <summary>
    /// The self-made stock, stock-check, share-fee, ticket and hand-over bills (049 Application/SelfMadeStock,
    /// SelfMadeStockCheck, SelfMadeShareFee, SelfMadeTicket, SelfMadeHandOver): a bill's save as the program
    /// resolves its services, the share-fee bill's fee and allocation rows, the stock bill's workshop by
    /// direction, the hand-over bill's procedure flow.
    /// </summary>
    // alone: it boots the modules into the shared container
    [Collection("ContentRoot")]
    public class ManufactureStockShareFeeAndHandOverTests
    {
        /// <summary>
        /// Interceptor for proxies with no target: every invocation, whatever the method, gets the
        /// factory's value as its return value, and the factory runs again on each call.
        /// </summary>
        private class Answer : IInterceptor
        {
            private readonly Func<object> answer;
            public Answer(Func<object> answer) { this.answer = answer; }
            public void Intercept(IInvocation invocation) => invocation.ReturnValue = answer();
        }

        // nothing listens on 127.0.0.1:1; a job ends at the SQL Server connection error
        private static IDbContext Context() => new DbContext("Server=127.0.0.1,1;Database=erp;User Id=sa;Password=x;Connect Timeout=1;Encrypt=false");

        /// <summary>
        /// One generator shared by all tests, so the proxy type for each interface is built once
        /// and reused.
        /// </summary>
        private static readonly ProxyGenerator Proxies = new ProxyGenerator();

        /// <summary>
        /// Proxy of a validator interface whose every method returns a new, empty
        /// List&lt;ValidationResult&gt;; a method whose return type cannot take that list would
        /// fail when called.
        /// </summary>
        private static T Passing<T>() where T : class => Proxies.CreateInterfaceProxyWithoutTarget<T>(new Answer(() => new List<ValidationResult>()));

        [Fact]
        public void AStockChecksSaveReachesTheDatabase()
        {
            // The login is disposed when the method returns, so the booted user exists only for
            // this test.
            using var login = BasicConfigBoot.LoggedIn();
            // The static container the boot filled; the domain service is resolved from it with
            // the dependencies the modules registered.
            var ioc = IocManager.Instance;
            // the save first asks the master database whether the account set is active: unanswered, it is not
            var domain = ioc.Resolve<ISelfMadeStockCheckDomainService>();
            // Only type, code and date are set on the entity; the refusal comes from the
            // account-set check, not from these fields.
            var refused = Assert.Throws<BillHandleResultException>(() => domain.Save(new DomainEntityContext<Bill_SelfMadeStockCheckIndex_Entity>(Context(), new Bill_SelfMadeStockCheckIndex_Entity
            {
                BillType = (int)BillType.SELFMADE_STOCKCHECKBILL_VCHTYPE, BillCode = "ZZPD-1", BillDate = new DateTime(2024, 1, 1),
            })));
            // Matched on the exact text, so any change to the wording of the message breaks the
            // test.
            Assert.Equal("您的账套没有被激活，不允许保存草稿及过账，请确认后重试！", refused.HandleResult.Message);
        }

        /// <summary>
        /// A new validator per call with all five reference validators passing, which leaves only
        /// the share-fee rules: fee rows, their amounts, the product rows and the product lookup.
        /// </summary>
        private static SelfMadeShareFeeInputDtoValidator ShareFee() => new SelfMadeShareFeeInputDtoValidator
        {
            ETypeValidator = Passing<IBillETypeValidator>(), DTypeValidator = Passing<IBillDTypeValidator>(),
            ATypeValidator = Passing<IBillATypeValidator>(), PTypeValidator = Passing<IBillPTypeValidator>(),
            STypeValidator = Passing<IBillStypeValidator>(),
        };

        /// <summary>
        /// Only the first error is read; a bill with no errors would make the index throw, so every
        /// call here expects a refusal.
        /// </summary>
        private static string Refusal(SelfMadeShareFeeIndexInputDto bill) => ShareFee().Validate(bill)[0].ErrorMessage;

        [Fact]
        public void AShareFeeBillNeedsFeeRowsWithAmountsAndReceivedProductsToShareThem()
        {
            using var login = BasicConfigBoot.LoggedIn();
            // Employee and department are filled so the header passes; the empty fee list gives
            // the first refusal.
            var bill = new SelfMadeShareFeeIndexInputDto { Eid = 1, EFullName = "甲", Did = 1, DFullName = "部", FeeDetails = new List<SelfMadeFeeBillInputDto>() };
            Assert.Equal("请选择费用类别", Refusal(bill));

            bill.FeeDetails.Add(new SelfMadeFeeBillInputDto { AId = 5, AFullName = "人工", FeeType = 1, Total = 0 });
            // The message numbers rows from one: the fee row at index 0, whose Total is 0, is
            // reported as row 1.
            Assert.Equal("第1行金额不能等于0", Refusal(bill));

            // the fees are shared over the received products: none brought in, nothing to share
            bill.FeeDetails[0].Total = 100;
            // An empty product list, not null, so the check for brought-in products is the one
            // that fails.
            bill.Details = new List<SelfMadeShareFeeBillInputDto>();
            Assert.Equal("请先引入完工验收单", Refusal(bill));

            // a product row is checked against the database (service goods) before its shares
            bill.Details.Add(new SelfMadeShareFeeBillInputDto { Pid = 7, PFullName = "成品", DirectLabour = 100 });
            // The fee and product rows now pass the earlier checks, so validation reaches the
            // unreachable database and the SqlException escapes from Validate.
            Assert.Throws<SqlException>(() => ShareFee().Validate(bill));
        }

        /// <summary>
        /// Runs only the attributes on the named member, with the whole bill as the validation
        /// context so those attributes can read its BillType; both workshop IDs get the same value,
        /// and the returned list holds any errors.
        /// </summary>
        private static List<ValidationResult> Workshop(BillType type, string member, int id)
        {
            var bill = new SelfMadeStockBillIndex_SaveDto { BillType = type, WInId = id, WOutID = id };
            var results = new List<ValidationResult>();
            // The value passed must belong to the member named in MemberName; the ternary keeps
            // the two in step.
            Validator.TryValidateProperty(member == "WInId" ? bill.WInId : bill.WOutID, new ValidationContext(bill) { MemberName = member }, results);
            return results;
        }

        [Fact]
        public void ASelfMadeStockBillNeedsTheWorkshopOfItsDirectionOnly()
        {
            // 712 takes products into a workshop, 711 takes them out
            Assert.Equal("入库车间不能为空！", Assert.Single(Workshop(BillType.SELFMADE_OVERFLOW_VCHTYPE, "WInId", 0)).ErrorMessage);
            // An in-workshop of 3 satisfies the overflow bill, and a loss bill ignores an empty
            // in-workshop.
            Assert.Empty(Workshop(BillType.SELFMADE_OVERFLOW_VCHTYPE, "WInId", 3));
            Assert.Empty(Workshop(BillType.SELFMADE_LOSS_VCHTYPE, "WInId", 0));
            Assert.Equal("出库车间不能为空！", Assert.Single(Workshop(BillType.SELFMADE_LOSS_VCHTYPE, "WOutID", 0)).ErrorMessage);
            // The overflow bill likewise ignores an empty out-workshop, so each direction checks
            // only its own workshop.
            Assert.Empty(Workshop(BillType.SELFMADE_OVERFLOW_VCHTYPE, "WOutID", 0));
        }

        [Fact]
        public void AHandOverFlowNamingOneProcedureTwiceIsRefusedWithARowError()
        {
            // The first constructor argument is null; the factory proxy answers every call with a
            // fresh, unreachable context.
            var validator = new SelfMadeHandOverDtoValidator(null, Proxies.CreateInterfaceProxyWithoutTarget<IDbContextFactory>(new Answer(() => Context())))
            {
                // The four reference validators pass, so the procedure-flow rule is the only one
                // that can refuse the bill.
                stypeValidator = Passing<IBillStypeValidator>(), wtypeValidator = Passing<IBillWtypeValidator>(),
                EtypeValidator = Passing<IBillETypeValidator>(), DtypeValidator = Passing<IBillDTypeValidator>(),
            };
            // Local builder for a detail row; every row points to dispatch bill 1, so all three
            // rows belong to one flow.
            SelfMadeHandOverBillDetail_SaveDto Row(int index, string name, int procedure, int next) =>
                new SelfMadeHandOverBillDetail_SaveDto { __RowIndex = index, FullName = name, FromDispatchBillID = 1, ProcedureID = procedure, NextProcedureID = next };
            // one dispatch flow: cutting, then welding, then cutting again
            var bill = new SelfMadeHandOverBillIndex_SaveDto { SID = 1, WID = 1, EID = 1, Details = new List<SelfMadeHandOverBillDetail_SaveDto> { Row(0, "下料", 1, 2), Row(1, "焊接", 2, 0), Row(2, "下料", 1, 2) } };

            // Exactly one error is expected, and it must be the grid row type or the cast throws.
            var repeated = (GridIDBinderValidationResult)Assert.Single(validator.Validate(bill));
            // Order 3 points to the third row, whose __RowIndex is 2, the second cutting row, so
            // the reported order is one-based.
            Assert.Equal(("工序【下料】在当前工序流程中重复，请确认后重试！", 3), (repeated.ErrorMessage, repeated.Order));
        }
    }
}

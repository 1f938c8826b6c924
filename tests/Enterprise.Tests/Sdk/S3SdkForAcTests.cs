using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Castle.DynamicProxy;
using S3.Sdk.ForAc.Models;
using S3.Sdk.ForAc.Services;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Application.Arap.GatherAddBill;
using TelriDor.Web.CoreModules.Application.Arap.GatheringBill;
using TelriDor.Web.CoreModules.Application.Arap.GatheringBill.Dtos;
using TelriDor.Web.CoreModules.Application.Arap.PayAddBill;
using TelriDor.Web.CoreModules.Application.Arap.PayAddBill.Dtos;
using TelriDor.Web.CoreModules.Application.Arap.PaymentBill;
using TelriDor.Web.CoreModules.Application.Arap.PaymentBill.Dtos;
using TelriDor.Web.Models;
using Xunit;

namespace Enterprise.Tests.Sdk
{
    /// <summary>
    /// How the accounting app's SDK (054) turns its bill-index parameters into the ERP's payable and
    /// receivable bills: an asset opening bill, its lines numbered, posted once its save is accepted;
    /// a receipt that settles only the advance bills already posted. The ERP's bill services answer
    /// as each test says (their own jobs end at the database: CoreModulesArapTests).
    /// </summary>
    public class S3SdkForAcTests
    {
        // the ERP service's calls, by name, with their arguments; each answered by the test
        private class Calls : IInterceptor
        {
            public readonly List<(string Name, object[] Args)> Made = new List<(string, object[])>();
            private readonly Func<string, object[], object> answer;
            public Calls(Func<string, object[], object> answer) { this.answer = answer; }
            public void Intercept(IInvocation invocation)
            {
                Made.Add((invocation.Method.Name, invocation.Arguments));
                invocation.ReturnValue = answer(invocation.Method.Name, invocation.Arguments);
            }
        }

        private static T Erp<T>(Calls calls) where T : class => new ProxyGenerator().CreateInterfaceProxyWithoutTarget<T>(calls);

        // 054's service on the ERP services given, which its constructor takes from the ERP's container
        private static FixedAssetsService Service(params (string Property, object Value)[] services)
        {
            var service = (FixedAssetsService)RuntimeHelpers.GetUninitializedObject(typeof(FixedAssetsService));
            foreach (var (property, value) in services)
                typeof(FixedAssetsService).GetField($"<{property}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(service, value);
            return service;
        }

        [Fact]
        public void APayableBillIsSavedAsAnAssetOpeningBillWithItsLinesNumberedAndPostedOnlyOnceAccepted()
        {
            long? idAtSave = 0;
            var answer = new BillResultOutput(new BillHandleResult { Type = MsgType.WithOk, BillNumberid = 41 });
            var calls = new Calls((name, args) =>
            {
                if (name == "Save") idAtSave = ((PayAddBillInput)args[0]).BillNumberId;
                return answer;
            });
            var service = Service(("PayAddBillAppService", Erp<IPayAddBillAppService>(calls)));
            var par = new PayAddBillIndexParams
            {
                BillDate = "2026-01-05", BillCode = "YF-1", EID = 3, CID = 1, Rate = 1,
                Details = new List<PayAddBillDetailsParams> { new PayAddBillDetailsParams { BID = 7, Total = 100, NTotal = 100 }, new PayAddBillDetailsParams { BID = 8, Total = 50, NTotal = 50 } },
            };

            (int, string, long) Create() { var result = service.CreatePayAddBill(par); return (result.Code, result.Message, result.MetaData); }

            // a new payable-add bill under the code given, marked as asset opening data, its lines numbered from 0
            Assert.Equal((200, "", 41L), Create());
            Assert.Equal(new[] { "Save", "Pass" }, calls.Made.Select(c => c.Name));
            var bill = (PayAddBillInput)calls.Made[0].Args[0];
            Assert.Equal((long?)-1, idAtSave);
            Assert.Equal((BillType.PUTMONEY_ADD_VCHTYPE, "YF-1", 1, (int?)-6610, (int?)2), (bill.BillType, bill.BillCode, bill.IsAssetInit, bill.ImportType, bill.SID));
            Assert.Equal(new[] { ((int?)0, 0, (int?)7), (1, 1, 8) }, bill.Details.Select(d => (d.ShowOrder, d.__RowIndex, d.BID)));
            // the post takes the bill with the id its save gave
            Assert.Same(bill, calls.Made[1].Args[0]);
            Assert.Equal((long?)41, bill.BillNumberId);

            // a bill the ERP holds for audit keeps its id and is not posted
            calls.Made.Clear();
            answer = new BillResultOutput(new BillHandleResult { Type = MsgType.WithAuditConfirm, BillNumberid = 42 });
            Assert.Equal((200, "", 42L), Create());
            Assert.DoesNotContain("Pass", calls.Made.Select(c => c.Name));
            // any other answer, or the save's first check, refuses with its message; no answer is the server's fault
            answer = new BillResultOutput(new BillHandleResult { Type = MsgType.WithError, Message = "单据已存在" });
            Assert.Equal((400, "单据已存在", 0L), Create());
            answer = new BillResultOutput(new List<ValidationError> { new ValidationError { ErrorMessage = "经手人不存在" }, new ValidationError { ErrorMessage = "部门不存在" } });
            Assert.Equal((400, "经手人不存在", 0L), Create());
            answer = new BillResultOutput();
            Assert.Equal(500, Create().Item1);
        }

        [Fact]
        public void AReceiptSettlesOnlyThePostedAdvanceBillsAndIsNotMadeWhenNoneIsPosted()
        {
            List<long> posted = new List<long> { 12, 13 };
            var advance = new Calls((name, args) => name == "GetPassBillByBillnumberIds" ? posted : (object)(int)((long)args[0] * 10 + (int)args[2]));
            var receipts = new Calls((name, args) => new BillResultOutput(new BillHandleResult { Type = MsgType.WithAuditConfirm, BillNumberid = 50 }));
            var service = Service(("GatherAddBillAppService", Erp<IGatherAddBillAppService>(advance)), ("GatheringBillAppService", Erp<IGatheringBillAppService>(receipts)));
            GatheringBillIndexParams Receipt() => new GatheringBillIndexParams
            {
                BID = 4, DealBID = 4, BillDate = "2026-01-05", BillCode = "SK-1", EID = 3, CID = 1, Rate = 1,
                Details = new List<GatheringBillDetailsParams> { new GatheringBillDetailsParams { AID = 1, Total = 30, NTotal = 30 }, new GatheringBillDetailsParams { AID = 2, Total = 20, NTotal = 20 } },
                BillDetails = new long[] { 11, 12, 13 }.Select(id => new CompleteTotalByBillParams { GoodsBillNumberID = id, CompleteTotal = 25, NCompleteTotal = 25, BillType = 116 }).ToList(),
            };

            var made = service.CreateGatheringBill(Receipt());
            Assert.Equal((200, 50L), (made.Code, made.MetaData));

            // the advance bills are looked up as receivable-add bills; the receipt settles the posted ones, each list numbered from 0
            Assert.Equal(BillType.GETMONEY_ADD_VCHTYPE, advance.Made[0].Args[1]);
            var bill = (GatheringBillInput)receipts.Made[0].Args[0];
            Assert.Equal((BillType.GATHERING_VCHTYPE, (int?)-6650, 1), (bill.BillType, bill.ImportType, bill.IsAssetInit));
            Assert.Equal(new[] { ((int?)0, 0), (1, 1) }, bill.Details.Select(d => (d.ShowOrder, d.__RowIndex)));
            // each settled bill's id is the ERP's, by its number, as a receivable-add bill of the customer dealt with
            Assert.Equal(new[] { ((long?)12, (int?)124, (int?)0, 0), (13, 134, 1, 1) }, bill.BillDetails.Select(d => (d.GoodsBillNumberID, d.GoodsBillID, d.ShowOrder, d.__RowIndex)));
            Assert.Null(bill.GoodsDetails);

            // none posted: no receipt is saved
            receipts.Made.Clear();
            posted = new List<long>();
            var refused = service.CreateGatheringBill(Receipt());
            Assert.Equal((400, "引用单据未过账！不生成单据！"), (refused.Code, refused.Message));
            Assert.Empty(receipts.Made);
        }

        [Fact]
        public void APaymentSettlesOnlyThePostedAdvanceBills()
        {
            var advance = new Calls((name, args) => name == "GetPassBillByBillnumberIds" ? new List<long> { 12 } : (object)(int)((long)args[0] * 10 + (int)args[2]));
            var payments = new Calls((name, args) => new BillResultOutput(new BillHandleResult { Type = MsgType.WithAuditConfirm, BillNumberid = 60 }));
            var service = Service(("PayAddBillAppService", Erp<IPayAddBillAppService>(advance)), ("PaymentBillAppService", Erp<IPaymentBillAppService>(payments)));
            var made = service.CreatePaymentBill(new PaymentBillIndexParams
            {
                BID = 4, DealBID = 4, BillDate = "2026-01-05", BillCode = "FK-1", EID = 3, CID = 1, Rate = 1,
                Details = new List<PaymentBillDetailsParams> { new PaymentBillDetailsParams { AID = 1, Total = 30, NTotal = 30 } },
                BillDetails = new long[] { 11, 12, 13 }.Select(id => new CompleteTotalByBillParams { GoodsBillNumberID = id, CompleteTotal = 10, NCompleteTotal = 10, BillType = 128 }).ToList(),
            });
            Assert.Equal((200, 60L), (made.Code, made.MetaData));

            // the advance bills are looked up as payable-add bills; the payment settles the posted one alone
            Assert.Equal(BillType.PUTMONEY_ADD_VCHTYPE, advance.Made[0].Args[0]);
            var bill = (PaymentBillInput)payments.Made[0].Args[0];
            Assert.Equal(new[] { ((long?)12, (int?)124, (int?)0) }, bill.billDetails.Select(d => (d.GoodsBillNumberID, d.GoodsBillID, d.ShowOrder)));
        }
    }
}

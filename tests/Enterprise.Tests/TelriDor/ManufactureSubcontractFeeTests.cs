using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using Castle.DynamicProxy;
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
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Billings.PassVch;
using TelriDor.Web.Core.Config;
using TelriDor.Web.Core.Connection;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.Import.Model.WholeInfo;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Modules;
using TelriDor.Web.Manufacture.Core;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SubcontractFee;
using TelriDor.Web.Manufacture.Core.Application.SubcontractFee.Dto.Save;
using TelriDor.Web.Models;
using Xunit;
using Enterprise.Tests.TelriDorBasicConfig;
using IocManager = Galbenia.Dependency.IocManager;

namespace Enterprise.Tests.TelriDorManufacture
{
    /// <summary>
    /// The subcontract bills (049): a subcontract fee bill's save, found by its bill type's name as the subcontract
    /// bill manager finds it, up to the SQL it sends, behind the login; then the rules that save rests on (the fee
    /// totals and the summary built before the database is reached), the manager's guard and its posting through
    /// the pass manager, the voucher provider's refusal of an empty bill, and the fee bills' import.
    /// </summary>
    // alone: it sets the current request that HttpContext.Current reads and boots the modules into the shared container
    [Collection("ContentRoot")]
    public class ManufactureSubcontractFeeTests
    {
        private class RefusingLicence : ILicenseProvider
        {
            public ResultInfo Validate() => new ResultInfo { Code = "ERROR", Msg = "授权已过期" };
        }

        private class Answer : IInterceptor
        {
            private readonly Func<object> answer;
            public Answer(Func<object> answer) { this.answer = answer; }
            public void Intercept(IInvocation invocation) => invocation.ReturnValue = answer();
        }

        // a saved fee bill (its number given, so the maker's name is not looked up) of two fee rows in the home currency
        private static SubcontractShareFeeIndex_SaveDto FeeBill() => new SubcontractShareFeeIndex_SaveDto
        {
            BillNumberID = 12, BillType = BillType.SUBCONTRACT_FEEBILL_VCHTYPE, BillCode = "WXFY-1", BillDate = "2024-05-06",
            Rate = 1, Comment = "", EFullName = "张三",
            Details = new List<SubcontractShareFeeDetail_SaveDto>
            {
                new SubcontractShareFeeDetail_SaveDto { AFullName = "运费", NTotal = 80m, Total = 1m },
                new SubcontractShareFeeDetail_SaveDto { AFullName = "装卸费", NTotal = 40m, Total = 2m },
            },
        };

        [Fact]
        public void ASubcontractFeeBillSavedByItsBillTypesProviderReachesTheDatabaseWithItsTotalsFromTheForeignAmounts()
        {
            using var login = BasicConfigBoot.LoggedIn();
            var ioc = IocManager.Instance;
            var bill = FeeBill();

            // the subcontract bill manager resolves the save provider by the bill type's name
            var fee = ioc.Resolve<ISaveBillAppProvider<SubcontractShareFeeIndex_SaveDto>>(BillType.SUBCONTRACT_FEEBILL_VCHTYPE.ToString());
            Assert.IsType<SubcontractFeeAppService>(fee);
            Assert.ThrowsAny<SqlException>(() => fee.Save(bill));

            // at a rate of 1 each row's local amount is its foreign one, whatever was sent, and the totals add them up
            Assert.Equal(80m, bill.Details[0].Total);
            Assert.Equal(40m, bill.Details[1].Total);
            Assert.Equal(120m, bill.TotalMoney);
            Assert.Equal(120m, bill.NTotalMoney);
        }

        [Fact]
        public void AFeeBillImportKeepsTheResultsOfTheBillSavedBeforeALaterBillsSaveFails()
        {
            using var login = BasicConfigBoot.LoggedIn();
            // the first bill saves (the app service commits it), the second one's save throws; the third failed Verify
            int saves = 0;
            var fees = new ProxyGenerator().CreateInterfaceProxyWithoutTarget<ISubcontractFeeAppService>(new Answer(() =>
                saves++ == 0 ? new ResultInfo() : throw new InvalidOperationException("保存失败")));
            WholeSubcontractExpenseIndexlMode Bill(string error) =>
                new WholeSubcontractExpenseIndexlMode { DealBID = 1, DetailNum = 1, ErrMsg = error, MultATypeList = new List<WholeImportAccount>() };
            var results = new List<ResultData> { new ResultData(0, 0, ""), new ResultData(1, 0, ""), new ResultData(2, -2, "第3行委外单位不存在") };

            new SubcontractExpenseBillImportProvider(fees, new CreateMapper()).SaveExcelData(
                new List<WholeSubcontractExpenseIndexlMode> { Bill(null), Bill(null), Bill("第3行委外单位不存在") }, results);
            Assert.Equal(2, saves);
            Assert.Equal(0, results[0].ReturnID);
            Assert.Equal("", results[0].ErrMsg);
            Assert.Equal(-2, results[1].ReturnID);
            Assert.Equal("保存失败", results[1].ErrMsg);
            Assert.Equal("第3行委外单位不存在", results[2].ErrMsg);
        }

        [Fact]
        public void TheSubcontractBillManagerRefusesASaveWithoutABillAndPostsThroughThePassManager()
        {
            var ioc = new IocManager();
            ioc.Register<ILicenseProvider, RefusingLicence>();
            ioc.Register<IPassVchManager, PassVchManager>();
            var manager = new SubcontractBillManager(ioc, null);

            Assert.Equal("单据保存参数错误", manager.Save<SubcontractShareFeeIndex_SaveDto>(null).Result.Message);
            // posting goes to the pass manager, whose licence check stays in force
            var posted = manager.Pass(new DefaultBillObjectMapper<SubcontractShareFeeIndex_SaveDto>(FeeBill(), BillType.SUBCONTRACT_FEEBILL_VCHTYPE));
            Assert.Equal("授权已过期", posted.Result.Message);
        }

        [Fact]
        public void TheVoucherProviderRefusesAnEmptyBillBeforeAnyTransaction()
        {
            using var login = BasicConfigBoot.LoggedIn();
            var provider = IocManager.Instance.Resolve<SubcontractFeeSavePassProvider>();

            var error = Assert.Throws<BillHandleResultException>(() => provider.Save(null));
            Assert.Equal(BillHandleState.Error, error.HandleResult.State);
            Assert.Equal(MsgType.WithError, error.HandleResult.Type);
            Assert.Equal("参数input错误。", error.HandleResult.Message);
        }
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Runtime.CompilerServices;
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
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.Core.Config;
using TelriDor.Web.Core.Connection;
using TelriDor.Web.FrameWorks.Application;
using TelriDor.Web.FrameWorks.Modules;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Manufacture;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Application.SubcontractShareFee.Dto.InDto;
using TelriDor.Web.Manufacture.Core.Application.SubcontractShareFee.Validator;
using TelriDor.Web.Models;
using Xunit;
using Enterprise.Tests.TelriDorBasicConfig;
using IocManager = Galbenia.Dependency.IocManager;

namespace Enterprise.Tests.TelriDorManufacture
{
    /// <summary>
    /// The subcontract receive bill (049 Application/SubcontractReceive) and the share-fee bill's fee
    /// lines (SubcontractShareFee), behind the login (the user put into the session as LoginService
    /// does once its licence check has passed): the receive page's submit-audit up to the audit
    /// verification it asks of the database, the full-modify checks of a settled receive bill, and the
    /// share-fee allocation refused past the unallocated fee.
    /// </summary>
    // alone: it boots the modules into the shared container and sets the current request
    [Collection("ContentRoot")]
    public class SubcontractReceiveAndShareFeeTests
    {
        private static SubcontractReceiveBill_Product_SaveDto Row(int id, decimal qty, decimal total) =>
            new SubcontractReceiveBill_Product_SaveDto { ID = id, PID = 11, Qty = qty, Total = total, NTotal = total };

        private static SubcontractReceiveBillIndex_SaveDto Receive(params SubcontractReceiveBill_Product_SaveDto[] rows) =>
            new SubcontractReceiveBillIndex_SaveDto { BillNumberID = 42, BillType = BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE, BillCode = "WJ-001", BID = 3, DealBID = 3, CID = 1, NTotalMoney = 100, Products = new List<SubcontractReceiveBill_Product_SaveDto>(rows), Details = new List<SubcontractReceiveBill_Material_SaveDto>() };

        [Fact]
        public void AReceiveBillsSubmitAuditReachesTheDatabase()
        {
            using var login = BasicConfigBoot.LoggedIn();
            var service = IocManager.Instance.Resolve<ISubcontractReceiveAppService>();
            // the receive bill's app service refuses an unsaved bill before any check
            var unsaved = Receive(Row(1, 2, 100));
            unsaved.BillNumberID = 0;
            Assert.Equal("提交审核的单据必须已经保存", service.Auditing(unsaved).Result.Message);
            // a saved bill's submit-audit, which the page hands to the subcontract auditing manager, reaches the database
            var error = Record.Exception(() => service.Auditing(Receive(Row(1, 2, 100))));
            Assert.Contains("establishing a connection to SQL Server", error?.ToString());
        }

        [Fact]
        public void ASettledReceiveBillKeepsItsUnitsAmountsAndRows()
        {
            // the checks read only the two bills, so the service needs none of its collaborators
            var service = (SubcontractReceiveAppService)RuntimeHelpers.GetUninitializedObject(typeof(SubcontractReceiveAppService));
            var stored = Receive(Row(1, 2, 100), Row(2, 1, 50));
            string error = null;

            service.ifSettleBillInvalidModify(Receive(Row(1, 2, 100), Row(2, 1, 50)), stored, "FK-9", ref error);
            Assert.Equal(string.Empty, error);

            service.ifSettleBillInvalidModify(Receive(Row(1, 3, 100), Row(2, 1, 50)), stored, "FK-9", ref error);
            Assert.Contains("原第【1】行已被修改", error);

            service.ifSettleBillInvalidModify(Receive(Row(1, 2, 100), Row(3, 1, 50)), stored, "FK-9", ref error);
            Assert.Contains("原第【2】行已被删除", error);

            var otherUnit = Receive(Row(1, 2, 100), Row(2, 1, 50));
            otherUnit.DealBID = 4;
            service.ifSettleBillInvalidModify(otherUnit, stored, "FK-9", ref error);
            Assert.Contains("关联了付款单【FK-9】，表头关键信息被修改", error);
        }

        [Fact]
        public void AResavedReceiveBillsFeeAndTaxTotalsAreSummedFromItsRowsAlone()
        {
            using var login = BasicConfigBoot.LoggedIn();
            var service = IocManager.Instance.Resolve<ISubcontractReceiveAppService>();
            var row = Row(1, 2, 100);
            (row.OtherFee, row.NOtherFee, row.FeeTotal, row.NFeeTotal, row.TaxMoney, row.NTaxMoney) = (7m, 7m, 107m, 107m, 13m, 13m);
            // a loaded bill posted back in the local currency: its header still holds the totals it was saved with
            var bill = Receive(row);
            bill.CID = 0;
            (bill.ProcessingCosts, bill.OtherFee, bill.TotalFee, bill.TaxMoney) = (100m, 7m, 107m, 13m);
            (bill.NProcessingCosts, bill.NOtherFee, bill.NTotalFee, bill.NTaxMoney) = (100m, 7m, 107m, 13m);
            var error = Record.Exception(() => service.Save(bill));
            Assert.Contains("establishing a connection to SQL Server", error?.ToString());
            Assert.Equal((100m, 7m, 107m, 13m), (bill.ProcessingCosts, bill.OtherFee, bill.TotalFee, bill.TaxMoney));
            Assert.Equal((100m, 7m, 107m, 13m), (bill.NProcessingCosts, bill.NOtherFee, bill.NTotalFee, bill.NTaxMoney));
        }

        private sealed class Accepting : IBillETypeValidator, IBillDTypeValidator, IBillATypeValidator
        {
            private static List<ValidationResult> None => new List<ValidationResult>();
            public List<ValidationResult> Validate(object target) => None;
            public List<ValidationResult> Validate(object id, int order, string name, string field, string classify) => None;
            public List<ValidationResult> Validate(IDbContext dbContext, object id, int order, string name, string field, string classify) => None;
            public List<EtypeValidationEntity> ValidateDetail(IDbContext db, List<int> ETypeIDs) => new List<EtypeValidationEntity>();
            public List<ValidationResult> Validate(object id, string name, string field) => None;
            public List<ValidationResult> Validate(IDbContext db, object id, string name, string field) => None;
            public List<ValidationResult> Validate(int ImportType, object id, string name, string field, int flag = 0) => None;
            public List<ValidationResult> Validate(object id, string name, string field, int flag = 0) => None;
            public List<ValidationResult> Validate(IDbContext db, object id, string name, string field, int flag = 0) => None;
            public List<ValidationResult> OnlyValidateStop(object id, string name, string field) => None;
        }

        private static string FeeError(params SubcontractFeeBillInPutDto[] fees)
        {
            var accepting = new Accepting();
            var validator = new SubcontractShareFeeInputDtoValidator { ETypeValidator = accepting, DTypeValidator = accepting, ATypeValidator = accepting };
            var bill = new SubcontractShareFeeIndexInPutDto { EID = 1, DID = 1, FeeDetails = new List<SubcontractFeeBillInPutDto>(fees), Details = new List<SubcontractShareFeeBillInPutDto>() };
            var errors = validator.Validate(bill);
            return errors != null && errors.Count > 0 ? errors[0].ErrorMessage : null;
        }

        [Fact]
        public void AShareFeeLineIsRefusedPastTheUnallocatedFeeRedWordLinesAlike()
        {
            Assert.Equal("请先引入委外费用单", FeeError());
            Assert.Equal("第1行,本次分配金额不能等于0", FeeError(new SubcontractFeeBillInPutDto { AID = 5, FeeTotal = 100, ShareFee = 30, Total = 0 }));
            // 30 already shared of 100: 80 more is past what is left; 70 is not, and the check goes on to the receive bills
            Assert.Equal("第1行本次分摊本位币金额大于未分配金额", FeeError(new SubcontractFeeBillInPutDto { AID = 5, FeeTotal = 100, ShareFee = 30, Total = 80 }));
            Assert.Equal("请先引入委外完工验收单", FeeError(new SubcontractFeeBillInPutDto { AID = 5, FeeTotal = 100, ShareFee = 30, Total = 70 }));
            // a red-word fee line (negative amounts) is held to the same rule by magnitude
            Assert.Equal("第2行本次分摊本位币金额大于未分配金额", FeeError(
                new SubcontractFeeBillInPutDto { AID = 5, FeeTotal = 100, ShareFee = 0, Total = 100 },
                new SubcontractFeeBillInPutDto { __RowIndex = 1, AID = 5, FeeTotal = -100, ShareFee = -30, Total = -80 }));
        }
    }

}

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
using Enterprise.Tests.TelriDorBasicConfig;
using IocManager = Galbenia.Dependency.IocManager;

namespace Enterprise.Tests.TelriDorManufacture
{
    /// <summary>
    /// The self-made and subcontract bill managers of 049 (a material bill's and a subcontract return
    /// bill's save, as their pages hand them over, up to the SQL they send); the rules the BOM's and the
    /// substitute materials' saves check before the database.
    /// </summary>
    // alone: it boots the modules into the shared container and sets the current request
    [Collection("ContentRoot")]
    public class ManufactureBillManagersAndBomTests
    {
        /// <summary>the exceptions a manager logs while it turns them into the page's answer</summary>
        private class Logged : ILogger
        {
            public readonly List<Exception> Errors = new List<Exception>();
            public bool IsEnabeld(LogLevel level) => true;
            public string Log(LogLevel level, LogData logData) => "1";
            public string Log(LogLevel level, string msg, Exception e) { if (e != null) Errors.Add(e); return "1"; }
        }

        private static bool ReachedTheDatabase(Logged log) =>
            log.Errors.Any(e => { for (var x = e; x != null; x = x.InnerException) if (x is DbException) return true; return false; });

        [Fact]
        public void ASelfMadeMaterialBillsSaveThroughItsManagerReachesTheDatabase()
        {
            using var login = BasicConfigBoot.LoggedIn();
            var ioc = IocManager.Instance;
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

        [Fact]
        public void ASubcontractReturnBillsSaveThroughItsManagerReachesTheDatabase()
        {
            using var login = BasicConfigBoot.LoggedIn();
            var ioc = IocManager.Instance;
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

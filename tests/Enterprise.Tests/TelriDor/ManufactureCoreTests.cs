using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Castle.DynamicProxy;
using Galbenia.AutoMappers;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.Import.Model.WholeInfo;
using TelriDor.Web.Core.Import.Model.WholeInfo.SelfMade;
using TelriDor.Web.FrameWorks.Application;
using TelriDor.Web.FrameWorks.Modules;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Manufacture;
using TelriDor.Web.Manufacture.Core;
using TelriDor.Web.Manufacture.Core.Application.SelfMadePQSend;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadePQSend;
using TelriDor.Web.Manufacture.Core.Domain.MRPCosting;
using TelriDor.Web.Manufacture.Core.Domain.MRPCosting.Entity;
using TelriDor.Web.Manufacture.SelfMade.SelfMadeTask;
using TelriDor.Web.Manufacture.Subcontract.SubcontractTask;
using Galbenia.Web;
using Xunit;
using Enterprise.Tests.TelriDorBasicConfig;
using IocManager = Galbenia.Dependency.IocManager;

namespace Enterprise.Tests.TelriDorManufactureCore
{
    /// <summary>
    /// The manufacture core (049): its module as the program installs it, its mapping profile's row order, the
    /// MRP computation that the MRP page calls (material requirement from the rows it posts), and the task bills'
    /// import, with the import right that 048's task bill pages check.
    /// </summary>
    // alone: it boots the modules into the shared container
    [Collection("ContentRoot")]
    public class ManufactureCoreTests
    {
        private static AdjustBOMEntity Row(int detailId, int pid, decimal qty, decimal accountQty) => new AdjustBOMEntity
        {
            DetailID = detailId, PID = pid, Qty = qty, AccountQty = accountQty,
            FromBillnumberID = "7", FromBillType = "300", FromBillID = detailId.ToString(),
            RequireDate = new DateTime(2026, 12, 20), ComputeBillRequireDate = new DateTime(2026, 12, 21)
        };

        [Fact]
        public void TheMrpRecomputationSharesAMaterialsStockAmongItsRowsBeforeTheSuggestionsReadTheDatabase()
        {
            using var login = BasicConfigBoot.LoggedIn();
            // the page resolves the computation by its interface
            var compute = IocManager.Instance.Resolve<IMRPCostingCompute>();

            // two rows of one material, each seeing the 60 in stock; another material with none
            var rows = new List<AdjustBOMEntity> { Row(2, 11, 50m, 60m), Row(1, 11, 30m, 60m), Row(3, 12, 5m, 0m) };
            var config = new MRPCostingConfig { KIDs = "0", WIDs = "0", SubcontractBIDs = "0" };
            ResultOutput output = null;
            var error = Record.Exception(() => output = compute.ReCompute(config, rows));

            // the first row takes 30 of the stock, the second the 30 left and needs 20 more
            var byRow = rows.OrderBy(r => r.DetailID).ToList();
            Assert.Equal(new[] { 60m, 30m, 0m }, byRow.Select(r => r.AvailableQty));
            Assert.Equal(new[] { 0m, 20m, 5m }, byRow.Select(r => r.RequireQty));
            // the suggestions read the materials' MRP data from the account database
            if (error != null)
                Assert.IsType<SqlException>(error);
            else
            {
                Assert.Equal("SUCCESS", output.Code);
                var mrp = Assert.IsType<MRPIndexEntity>(output.ResultData);
                Assert.Same(config, mrp.MRPConfig);
                Assert.Equal(3, mrp.AdjustBill.Count);
            }
        }

        [Fact]
        public void WorkshopStockCoversAMaterialsRowsBeforeStockOnHand()
        {
            using var login = BasicConfigBoot.LoggedIn();
            var rows = new List<MRPReportBillEntity>
            {
                new MRPReportBillEntity { DetailID = 2, PID = 11, Qty = 40m, AccountQty = 40m, WorkShopQty = 10m },
                new MRPReportBillEntity { DetailID = 1, PID = 11, Qty = 30m, AccountQty = 40m, WorkShopQty = 10m }
            };
            var available = new AvailableStockCompute(null, null);
            // with no quantity read from the database, a row's available stock is what it holds: stock and workshop
            rows = available.ComputeAvailableStock(new MRPCostingConfig(), rows);
            Assert.Equal(new[] { 50m, 50m }, rows.Select(r => r.AvailableQty));

            // the first row takes the workshop's 10 and 20 of the stock, the second the 20 left
            rows = available.ReComputeAvailableStock(new MRPCostingConfig { IfWorkShopQty = true }, rows);
            Assert.Equal(new[] { 1, 2 }, rows.Select(r => r.DetailID));
            Assert.Equal(new[] { 50m, 20m }, rows.Select(r => r.AvailableQty));
            Assert.Equal(new[] { 10m, 0m }, rows.Select(r => r.WorkShopQty));
            Assert.Equal(new[] { 40m, 20m }, rows.Select(r => r.AccountQty));
        }

        [Fact]
        public void WithoutWorkshopStockEachExpandedRowOfAMaterialDrawsOnTheSubcontractorsStockInTurn()
        {
            using var login = BasicConfigBoot.LoggedIn();
            // as the BOM expansion recomputes a material's row from its rows already expanded
            var rows = new List<MRPReportBillEntity> { new MRPReportBillEntity { DetailID = 3, PID = 11 } };
            var expanded = new List<MRPReportBillEntity>
            {
                new MRPReportBillEntity { DetailID = 1, PID = 11, Qty = 30m, SubcontractQty = 100m, AccountQty = 100m, AvailableQty = 200m },
                new MRPReportBillEntity { DetailID = 2, PID = 11, Qty = 40m, SubcontractQty = 100m, AccountQty = 100m, AvailableQty = 200m }
            };
            rows = new AvailableStockCompute(null, null).ReComputeAvailableStock(new MRPCostingConfig { IfSubcontractQty = true }, rows, expanded);
            // 30 and then 40 come from the subcontractors' 100, leaving 30
            Assert.Equal(30m, Assert.Single(rows).SubcontractQty);
        }

        [Fact]
        public void ATaskBillsDeepCopyHoldsItsValuesInListsOfItsOwn()
        {
            // as the PQ send bills' generation copies a loaded task bill before it splits its rows
            var bill = new SelfMadeTaskOrderIndex_LoadBillDto
            {
                BillNumberID = 7, BillCode = "ZZ-1",
                Products = new List<SelfMadeTaskBill_Product_LoadBillDto> { new SelfMadeTaskBill_Product_LoadBillDto { PID = 11, Qty = 5m, FullName = "P" } }
            };
            var copy = bill.Clone();

            Assert.Equal((7L, "ZZ-1"), (copy.BillNumberID, copy.BillCode));
            Assert.NotSame(bill.Products, copy.Products);
            var product = Assert.Single(copy.Products);
            Assert.Equal((11, 5m, "P"), (product.PID, product.Qty, product.FullName));
        }

        /// <summary>an app service that hands each bill it is asked to save to a check, and answers it saved</summary>
        private class Saving : IInterceptor
        {
            private readonly Action<object[]> saved;
            public Saving(Action<object[]> saved) { this.saved = saved; }
            public void Intercept(IInvocation invocation) { saved(invocation.Arguments); invocation.ReturnValue = new ResultInfo(); }
        }

        [Fact]
        public void ATaskBillImportSavesABillWithoutHeaderCustomFieldsWithoutThoseOfTheBillBefore()
        {
            using var login = BasicConfigBoot.LoggedIn();
            var headers = new List<UserDefineBillIndexDto>();
            var tasks = new ProxyGenerator().CreateInterfaceProxyWithoutTarget<ISelfMadeTaskAppService>(
                new Saving(args => headers.Add(((SelfMadeTaskOrderIndex_SaveDto)args[1]).UserDefineIndex)));
            WholeSelfMadeTaskIndexModel Bill(WholeUserDefineIndex header) => new WholeSelfMadeTaskIndexModel
            {
                DetailNum = 1, UserDefineIndex = header,
                Details = new List<WholeSelfMadeTaskProductBillModel>(), Material = new List<WholeSelfMadeTaskMaterialBillModel>(),
                Procedure = new List<WholeSelfMadeTaskProcedureBillModel>(), UserDefineDetail = new List<WholeUserDefineIndex>(),
                MaterialUserDefineDetail = new List<WholeUserDefineIndex>(), ProcedureUserDefineDetail = new List<WholeUserDefineIndex>()
            };

            new SelfMadeTaskBillImportProvider(tasks, new CreateMapper()).SaveExcelData(
                new List<WholeSelfMadeTaskIndexModel> { Bill(new WholeUserDefineIndex { BillDIY_Ud1 = "甲" }), Bill(null) },
                new List<ResultData> { new ResultData(0, 0, ""), new ResultData(1, 0, "") });
            Assert.Equal(2, headers.Count);
            Assert.Equal("甲", headers[0].BillDIY_Ud1);
            Assert.Null(headers[1]);
        }

        [Fact]
        public void TheTaskBillPagesImportIsCheckedAgainstTheUsersImportRight()
        {
            using var login = BasicConfigBoot.LoggedIn();
            // outside the opening bills, the self-made and the subcontract task bill pages ask for their import
            // rights, which the account database does not give this user
            Assert.False(new SelfMadeTaskBillLimitValidator().Invoke(new DefaultLimitData { LimitEnum = SelfMadeTaskBillPagePowerItem.Import, PageParams = new SelfMadeTaskBillPageParams() }));
            Assert.False(new SubcontractTaskBillLimitValidator().Invoke(new DefaultLimitData { LimitEnum = SubcontractTaskBillPagePowerItem.Import, PageParams = new SubcontractTaskBillPageParams() }));
        }

        [Fact]
        public void APqSendRowsShowOrderIsItsGridRowAsTheManufactureProfileMapsIt()
        {
            using var login = BasicConfigBoot.LoggedIn();
            // as the program maps a bill: one configuration of every module's profile
            var detail = new SelfMadePQSendBillDetail_SaveDto { __RowIndex = 4, ShowOrder = 9 }.MapTo<Bill_SelfMadePQSendBillDetailEntity>();
            Assert.Equal(4, detail.ShowOrder);
        }

        [Fact]
        public void AnInspectionLineKeepsTheFractionalFloatingRateOfItsDelivery()
        {
            using var login = BasicConfigBoot.LoggedIn();
            var line = new global::TelriDor.Web.Manufacture.Core.Application.SubcontractQC.Dtos.Save.SubcontractQCBillDetail_SaveDto { PQReachFloatUnitRate = 2.5m }
                .MapTo<global::TelriDor.Repository.Entitys.Bill_SubcontractQCBillEntity>();
            Assert.Equal(2.5m, line.PQReachFloatUnitRate);
        }
    }
}

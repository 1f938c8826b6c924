using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Castle.DynamicProxy;
using Galbenia.AutoMappers;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Connection;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.Core.Import.Model.WholeInfo;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.CoreModules.Application.Common.Caculator;
using TelriDor.Web.CoreModules.Application.Application.Stocks.OtherOutBill;
using TelriDor.Web.CoreModules.Application.Stocks.AllotApplyBill;
using TelriDor.Web.CoreModules.Application.Stocks.AllotApplyBill.Dtos;
using TelriDor.Web.CoreModules.Application.Stocks.AllotBill;
using TelriDor.Web.CoreModules.Application.Stocks.OtherOutBill;
using TelriDor.Web.CoreModules.Application.Stocks.PacketBill;
using TelriDor.Web.CoreModules.Application.Stocks.StockCheckBill;
using TelriDor.Web.CoreModules.Core.Stocks.OtherOutBill.Domain;
using TelriDor.Web.CoreModules.Core.Stocks.PacketBill.Domain;
using TelriDor.Web.CoreModules.Core.Stocks.PacketBill.Validation;
using TelriDor.Web.FrameWorks.Application;
using TelriDor.Web.FrameWorks.Modules;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using Galbenia.Web;
using Xunit;
using IocManager = Galbenia.Dependency.IocManager;

namespace Enterprise.Tests.TelriDorCoreModules
{
    /// <summary>
    /// As the program's StartupModule, which names the core modules' module
    /// </summary>
    [DependsOn(typeof(AppCoreModule))]
    public class CoreStocksStartModule : AppModule { }

    /// <summary>
    /// The stock bills of the core modules (044 Application/Stocks and Core/Stocks): a bill's save as
    /// the program resolves its services, and the line rules an assembly (packet) bill is saved by.
    /// </summary>
    // alone: it boots the modules into the shared container
    [Collection("ContentRoot")]
    public class CoreModulesStocksTests
    {
        private class Answer : IInterceptor
        {
            private readonly Func<object> answer;
            public Answer(Func<object> answer) { this.answer = answer; }
            public void Intercept(IInvocation invocation) => invocation.ReturnValue = answer();
        }

        // nothing listens on 127.0.0.1:1; a job ends at the SQL Server connection error
        private static IDbContext Context() => new DbContext("Server=127.0.0.1,1;Database=erp;User Id=sa;Password=x;Connect Timeout=1;Encrypt=false");

        private static readonly IDbContextFactory Database = new ProxyGenerator().CreateInterfaceProxyWithoutTarget<IDbContextFactory>(new Answer(() => Context()));

        private static IocManager Boot()
        {
            var ioc = IocManager.Instance;
            ioc.InstallGalbeniaWeb().InstallGalbeniaCacheService();
            var app = AppBootstrapper.Create<CoreStocksStartModule>();
            if (!ioc.IsRegistered<IDbContextFactory>()) app.UseSqlServer();
            if (!ioc.IsRegistered<ITelriDorSession>()) ioc.Register<ITelriDorSession, TelriDorSession>();
            if (!ioc.IsRegistered<ILogger>())
                ioc.IocContainer.Register(Castle.MicroKernel.Registration.Component.For<ILogger>().Instance(NullLogger.Instance));
            // as the program's start registers the parameter validation the bill services are intercepted by
            app.UseValidation();
            // the ERP's modules share one assembly, registered once a process: another test may have booted it
            if (!ioc.IsRegistered<IPublicAppCaculator>()) app.Initialize();
            return ioc;
        }

        private static string Refusal(Action check) => Assert.Throws<BillHandleResultException>(check).HandleResult.Message;

        [Fact]
        public void TheCoreModuleRegistersTheStockBillsAndANewOtherOutBillsSaveReachesTheDatabase()
        {
            var ioc = Boot();
            Assert.True(ioc.IsRegistered<IOtherOutBillAppService>());
            Assert.True(ioc.IsRegistered<IAllotBillAppService>());
            Assert.True(ioc.IsRegistered<IPacketBillAppService>());
            Assert.True(ioc.IsRegistered<IStockCheckBillAppService>());

            // a new bill has no audit state to read; its save opens the transaction it writes in
            var otherOut = ioc.Resolve<IOtherOutBillDomainService>(new { dbContextFacotry = Database });
            Assert.Throws<SqlException>(() => otherOut.Save(new OtherOutBillEntity
            {
                BillType = BillType.OTHEROUTBILL_VCHTYPE, BillCode = "QTCK-1", BillDate = "2024-01-01",
                Details = new List<OtherOutBillDetailEntity>(),
            }));
        }

        [Fact]
        public void AnAllotApplyBillsTotalsAreItsLinesSumsWhateverTotalsItWasSentWith()
        {
            // the service's own class, as the container builds it; its save ends at the database
            var service = Boot().Resolve<AllotApplyBillAppService>();
            var bill = new AllotApplyBillInput
            {
                BillNumberId = -1, BillCode = "DBSQ-1", Comment = "调拨申请", TotalQty = 9, TotalMoney = 100,
                Details = new List<AllotApplyBillInputDetail>
                {
                    new AllotApplyBillInputDetail { FullName = "甲", Qty = 2, Total = 10 },
                    new AllotApplyBillInputDetail { FullName = "乙", Qty = 1, Total = 20 },
                },
            };
            service.Save(bill);
            Assert.Equal(((decimal?)3m, (decimal?)30m), (bill.TotalQty, bill.TotalMoney));
        }

        private static PacketBillDetailEntity Line(decimal qty, decimal? price, decimal? total, int costing = 0)
            => new PacketBillDetailEntity { FullName = "甲", Qty = qty, MQty = qty, MUnitRate = 1, Price = price, Total = total, CostPrice = price, CostTotal = total, CostingMethod = costing };

        private static PacketBillDomainValidator Packet(PacketBillDetailEntity inLine, PacketBillDetailEntity outLine, bool wholeModify = false)
        {
            // an imported bill: its out lines' stock is not checked here
            var bill = new PacketBillEntity { BillType = BillType.PACKET_VCHTYPE, Draft = true, IsImport = true, IsAllModify = wholeModify };
            bill.DetailsIn.Add(inLine);
            bill.DetailsOut.Add(outLine);
            return new PacketBillDomainValidator(Context(), bill);
        }

        [Fact]
        public void APacketBillsLinesNeedQuantitiesAndCostsThatAgree()
        {
            Boot();
            Packet(Line(2, 5, 10), Line(1, 8, 8)).CheckBillDetails(false, false);
            // quantity x price may differ from the cost amount by the money tolerance (5% while unset)
            Packet(Line(2, 5, 10.4m), Line(1, 8, 8)).CheckBillDetails(false, false);
            Assert.Equal("入库表体第1行的商品，基本单位（数量×成本单价）与成本金额相差大于5％，请确认后重试！", Refusal(() => Packet(Line(2, 5, 10.6m), Line(1, 8, 8)).CheckBillDetails(false, false)));

            Assert.Equal("入库表体第1行的商品，数量不能为 0 或负数，请确认后重试！", Refusal(() => Packet(Line(0, 5, 0), Line(1, 8, 8)).CheckBillDetails(false, false)));
            Assert.Equal("入库表体第1行的商品，商品成本单价不能为空或负数，请确认后重试！", Refusal(() => Packet(Line(2, null, 10), Line(1, 8, 8)).CheckBillDetails(false, false)));
            Assert.Equal("出库表体第1行的商品，数量不能为 0 或负数，请确认后重试！", Refusal(() => Packet(Line(2, 5, 10), Line(-1, 8, -8)).CheckBillDetails(false, false)));
            // in one unit the base and the large unit's quantities are the same
            var line = Line(2, 5, 10);
            line.MQty = 3;
            Assert.Equal("入库表体第1行商品【甲】基本单位数量和大单位数量不相等，请修改数量重新保存！", Refusal(() => Packet(line, Line(1, 8, 8)).CheckBillDetails(false, false)));
        }

        [Fact]
        public void AWholeModifyOfAPacketBillTakesOnlyLinesCostedByMovingOrMonthlyAverage()
        {
            Boot();
            Packet(Line(2, 5, 10, (int)CostType.移动加权), Line(1, 8, 8, (int)CostType.WeightedAVE), true).CheckBillDetails(true, false);
            Assert.Equal("入库表体第[1]行中存在不是移动加权/全月平均的商品，不能全面修改，请确认后重试！",
                Refusal(() => Packet(Line(2, 5, 10, (int)CostType.First), Line(1, 8, 8), true).CheckBillDetails(true, false)));
            Assert.Equal("出库表体第[1]行中存在不是移动加权/全月平均的商品，不能全面修改，请确认后重试！",
                Refusal(() => Packet(Line(2, 5, 10), Line(1, 8, 8, (int)CostType.Specified), true).CheckBillDetails(true, false)));
        }

        [Fact]
        public void AnOtherOutBillImportKeepsTheResultsOfTheBillsSavedBeforeALaterBillFails()
        {
            Boot();
            // the first bill saves (its transaction commits in the domain service), the second one's save fails
            int saves = 0;
            var domain = new ProxyGenerator().CreateInterfaceProxyWithoutTarget<IOtherOutBillDomainService>(new Answer(() =>
                saves++ == 0 ? new ResultInfo() : throw new InvalidOperationException("保存失败")));
            var bills = new List<WholeIndexModelOther> { new WholeIndexModelOther { KID = 1, DetailNum = 1 }, new WholeIndexModelOther { KID = 1, DetailNum = 1 } };
            var results = new List<ResultData> { new ResultData(1, 0, ""), new ResultData(2, 0, "") };

            new OtherOutBillImportProvider(domain, new CreateMapper()).SaveExcelData(bills, results);
            Assert.Equal(2, saves);
            Assert.Equal(0, results[0].ReturnID);
            Assert.Equal(-2, results[1].ReturnID);
        }
    }
}

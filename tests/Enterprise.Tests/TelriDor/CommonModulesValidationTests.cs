using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Castle.DynamicProxy;
using Galbenia.Web;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CommonModules;
using TelriDor.Web.CommonModules.Scheme;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Connection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks.Application;
using TelriDor.Web.FrameWorks.Modules;
using TelriDor.Web.FrameWorks.Runtime.Validation.Result;
using TelriDor.Web.Models;
using Xunit;
using IocManager = Galbenia.Dependency.IocManager;

namespace Enterprise.Tests.TelriDorCommonModules
{
    /// <summary>
    /// As the program's StartupModule, which names the common modules' module
    /// </summary>
    [DependsOn(typeof(CommonModule))]
    public class CommonValidationStartModule : AppModule { }

    /// <summary>
    /// The common modules' validation (041): the bill validators as the common module registers them,
    /// their refusals before the database, and the user-defined fields that a bill type's settings make
    /// required on its header and on the rows of each grid.
    /// </summary>
    // alone: it boots the modules into the shared container
    [Collection("ContentRoot")]
    public class CommonModulesValidationTests
    {
        private class Answer : IInterceptor
        {
            private readonly Func<object> answer;
            public Answer(Func<object> answer) { this.answer = answer; }
            public void Intercept(IInvocation invocation) => invocation.ReturnValue = answer();
        }

        // nothing listens on 127.0.0.1:1; a job ends at the SQL Server connection error
        private static readonly IDbContextFactory Database = new ProxyGenerator().CreateInterfaceProxyWithoutTarget<IDbContextFactory>(
            new Answer(() => new DbContext("Server=127.0.0.1,1;Database=erp;User Id=sa;Password=x;Connect Timeout=1;Encrypt=false")));

        private static IHashObject Setting(int detailPart, string column, string name)
            => new HashObject { ["detailpart"] = detailPart, ["columnname"] = column, ["displayname"] = name };

        [Fact]
        public void TheCommonModuleRegistersTheBillValidatorsAndAPartnersCheckReachesTheDatabase()
        {
            var ioc = IocManager.Instance;
            ioc.InstallGalbeniaWeb().InstallGalbeniaCacheService();
            var app = AppBootstrapper.Create<CommonValidationStartModule>();
            if (!ioc.IsRegistered<IDbContextFactory>()) app.UseSqlServer();
            // the common module registers the accounting SDK's services once a process: another test may have booted it
            if (!ioc.IsRegistered<Tallenex.Sdk.S3.IVoucherService>()) app.Initialize();

            // the report pages' saved query plans come from the common modules' provider
            Assert.IsType<PageSchemeProvider>(ioc.Resolve<IPageSchemeProvider>());
            Assert.IsType<UserParamValidator>(ioc.Resolve<IUserParamValidator>());
            var partners = ioc.Resolve<IBillBTypeValidator>(new { dbConnectionFactory = Database });
            Assert.Throws<SqlException>(() => partners.Validate(5, 1, "客户甲", "btypeid", "往来单位", BillType.SALE_VCHTYPE));
        }

        [Fact]
        public void APartnerWarehouseOrProductNotChosenIsRefusedBeforeTheDatabase()
        {
            var partners = new BillBTypeValidator(Database);
            Assert.Equal("请选择往来单位！", Assert.Single(partners.Validate(0, 1, "", "btypeid", "往来单位")).ErrorMessage);
            // a settlement's bid is checked only with third-party pay (off here) or on the account adjustment and fund joint check bills
            Assert.Null(partners.Validate(0, 1, "", "bid", "结算单位"));
            Assert.Equal("请选择结算单位！", Assert.Single(partners.Validate(0, 1, "", "bid", "结算单位", BillType.AccountAdjust)).ErrorMessage);

            var warehouse = Assert.IsType<OrderedValidationResult>(Assert.Single(new BillStockValidator(Database, null).NewValidate(null, 0, 1, 3, "", "kid", "出库仓库")));
            Assert.Equal(("单据第3行请选择[ 出库仓库 ]！", 3, "kid"), (warehouse.ErrorMessage, warehouse.Order, warehouse.MemberNames.Single()));

            var rows = new List<ListPtypeValidationEntity> { new ListPtypeValidationEntity { PID = 7, Order = 1 }, new ListPtypeValidationEntity { PID = 0, Order = 2, Field = "usercode" } };
            Assert.Equal("单据第2行请选择商品！", Assert.Single(new BillPTypeValidator(Database).Validate(null, (int)BillType.SALE_VCHTYPE, rows, false)).ErrorMessage);
        }

        [Fact]
        public void RequiredUserFieldsAreCheckedOnTheHeaderAndOnTheRowsOfTheirGrid()
        {
            var validator = new UserParamValidator(Database);
            var settings = new HashObjectList { Setting(0, "BillDIY_Ud1", "合同号"), Setting(1, "BillDIY_Ud2", "颜色"), Setting(2, "BillDIY_Ud3", "尺码") };

            var header = Assert.Single(validator.Validate(BillType.SALE_VCHTYPE, settings, new UserDefineBillIndexDto()));
            Assert.Equal(("合同号是必填项，请确认后重试！", "billdiy_ud1"), (header.ErrorMessage, header.MemberNames.Single()));
            Assert.Null(validator.Validate(BillType.SALE_VCHTYPE, settings, new UserDefineBillIndexDto { BillDIY_Ud1 = "HT-1" }));

            // an exchange bill's in-grid (part 1) holds its rows marked 0, its out-grid (part 2) those marked 1
            var rows = new List<UserDefineBillDetailDto>
            {
                new UserDefineBillDetailDto { __RowIndex = 0, InOrOut = 0, BillDIY_Ud2 = "红" },
                new UserDefineBillDetailDto { __RowIndex = 1, InOrOut = 1, BillDIY_Ud2 = "" },
            };
            Assert.Null(validator.Validate(BillType.SALEGOODS_EXCHANGE_VCHTYPE, settings, rows, 1));
            var outRow = Assert.IsType<OrderedValidationResult>(Assert.Single(validator.Validate(BillType.SALEGOODS_EXCHANGE_VCHTYPE, settings, rows, 2)));
            Assert.Equal(("单据出库表体第2行“尺码”是必填项，请确认后重试！", 2, "billdiy_ud3"), (outRow.ErrorMessage, outRow.Order, outRow.MemberNames.Single()));
            // a production bill's grids are its upper and lower body
            Assert.StartsWith("单据下表体第2行", validator.Validate(BillType.SELFMADE_TASKBILL_VCHTYPE, settings, rows, 2).Single().ErrorMessage);
            // a grid with rows but none of its own is missing its fields
            Assert.Equal("请填写出库表体自定义项！", validator.Validate(BillType.SALEGOODS_EXCHANGE_VCHTYPE, settings, rows.Take(1).ToList(), 2).Single().ErrorMessage);

            // a bill of materials' by-product rows name their grid
            var bom = Assert.IsType<GridIDBinderValidationResult>(validator.BomDetailValidate(settings, rows, "gridsideproduct", 1).Single());
            Assert.Equal(("副产成品第2行“颜色”是必填项，请确认后重试！", "gridsideproduct", 2), (bom.ErrorMessage, bom.GridID, bom.Order));
        }
    }
}

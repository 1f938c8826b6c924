/*
 * Boots the basic configuration module with its dependencies into the shared IoC container and
 * exercises the partner and opening-stock services. Partners installs the web and cache services
 * and registers only what is missing, so repeated calls reuse the container. It then initializes
 * the modules and resolves the partner service over a database factory whose connection cannot
 * open. Validation refusals are checked as returned results, while any path that reaches SQL ends
 * in SqlException, which shows how far a save got.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Castle.DynamicProxy;
using Galbenia.Web;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Application;
using TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniProduct;
using TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniProduct.Dtos;
using TelriDor.Web.BasicConfigModules.Application.Dto.Btype;
using TelriDor.Web.BasicConfigModules.Application.Services.Btype;
using TelriDor.Web.BasicConfigModules.Application.Services.Department;
using TelriDor.Web.BasicConfigModules.Domain;
using TelriDor.Web.BasicConfigModules.Domain.Services.Btype;
using TelriDor.Web.BasicConfigModules.Domain.Services.PublicSerivce.GenerateNewTypeID;
using TelriDor.Web.Caches;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Connection;
using TelriDor.Web.FrameWorks.Application;
using TelriDor.Web.FrameWorks.Modules;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using Xunit;
using IocManager = Galbenia.Dependency.IocManager;

namespace Enterprise.Tests.TelriDorBasicConfig
{
    /// <summary>
    /// As the basic configuration module (037), which depends on the application module
    /// </summary>
    [DependsOn(typeof(TorreNexCoreModule), typeof(AppBasicConfigModule))]
    public class BasicConfigStartModule : AppModule { }

    // alone: it boots the modules into the shared container
    [Collection("ContentRoot")]
    public class BasicConfigTests
    {
        /// <summary>
        /// Builds an object of interface T with no target behind it; every call returns whatever
        /// answer gives for that invocation.
        /// </summary>
        private static T Answering<T>(Func<IInvocation, object> answer) where T : class
            => new ProxyGenerator().CreateInterfaceProxyWithoutTarget<T>(new Answer(answer));

        private class Answer : IInterceptor
        {
            private readonly Func<IInvocation, object> answer;
            public Answer(Func<IInvocation, object> answer) { this.answer = answer; }
            /// <summary>
            /// Setting ReturnValue without calling Proceed is what lets the proxy run with no
            /// target object.
            /// </summary>
            public void Intercept(IInvocation invocation) => invocation.ReturnValue = answer(invocation);
        }

        // nothing listens on 127.0.0.1:1; the job ends at the SQL Server connection error
        private static readonly IDbContextFactory Database = Answering<IDbContextFactory>(i => new DbContext("Server=127.0.0.1,1;Database=erp;User Id=sa;Password=x;Connect Timeout=1;Encrypt=false"));

        private static IBtypeAppService Partners()
        {
            var ioc = IocManager.Instance;
            ioc.InstallGalbeniaWeb().InstallGalbeniaCacheService();
            var app = AppBootstrapper.Create<BasicConfigStartModule>();
            // The IsRegistered guards keep a repeated call from registering the same service twice
            // in the shared container.
            if (!ioc.IsRegistered<IDbContextFactory>()) app.UseSqlServer();
            if (!ioc.IsRegistered<ILogger>())
                ioc.IocContainer.Register(Castle.MicroKernel.Registration.Component.For<ILogger>().Instance(NullLogger.Instance));
            app.UseValidation();
            // the user settings are read per session; outside a request there is none, and every setting is off
            if (!ioc.IsRegistered<ITelriDorSession>()) ioc.Register<ITelriDorSession, TelriDorSession>();
            if (!ioc.IsRegistered<ICacheDefineManager>())
                ioc.IocContainer.Register(Castle.MicroKernel.Registration.Component.For<ICacheDefineManager>().Instance(Answering<ICacheDefineManager>(i => null)));
            app.Initialize();
            // The anonymous objects name constructor arguments, so the domain service and the app
            // service both get Database.
            var domain = ioc.Resolve<IBtypeDomainService>(new { factory = Database });
            return ioc.Resolve<IBtypeAppService>(new { domainService = domain, dbFactory = Database });
        }

        /// <summary>
        /// Only ParId varies between tests; the code and name stay fixed.
        /// </summary>
        private static SaveBtypeInput Partner(string parId) => new SaveBtypeInput { Usercode = "K01", Fullname = "客户甲", ParId = parId };

        [Fact]
        public void TheModulesInstallTheirServicesAndAPartnersSaveReachesTheDatabase()
        {
            var partners = Partners();

            Assert.True(IocManager.Instance.IsRegistered<IDepartmentAppService>());
            Assert.IsType<Btype_GenerateNewTypeID>(IocManager.Instance.Resolve<object>("BtypeGenerateNewTypeID"));
            // the stopped-parent check is its first SQL
            Assert.Throws<SqlException>(() => partners.Save(Partner("00001")));
        }

        [Fact]
        public void APartnerIsRefusedANegativeDiscountAndAParentOutsideTheCodeTree()
        {
            var partners = Partners();
            var partner = Partner("00001");
            partner.BuyDiscount = -1;

            // Each refusal comes back as a result instead of a SqlException, which shows it was
            // decided before any SQL ran.
            var refused = partners.Save(partner);
            Assert.Equal(("BuyDiscount", "采购折扣不能小于0"), (refused.Code, refused.Message));
            // 0001 has four characters, not whole five-character segments; 0000000001 passes the
            // length rule but is refused at its level.
            refused = partners.Save(Partner("0001"));
            Assert.Equal(("ParId", "父级ID不符合相关数据要求的长度"), (refused.Code, refused.Message));
            refused = partners.Save(Partner("0000000001"));
            Assert.Equal(("ParId", "该层级下不允许添加数据"), (refused.Code, refused.Message));
        }

        [Fact]
        public void ANewPartnerCodeIsMadeOnlyUnderAParentOfWholeFiveCharacterSegments()
        {
            var codes = new Btype_GenerateNewTypeID(Database);

            // 0001 is four characters, not a multiple of 5, and is refused before any query, while
            // 00001 passes on to SQL.
            Assert.Equal("parid不符合规则，必须为5的倍数", Assert.Throws<BasicException>(() => codes.Gen("0001")).Message);
            // the parent's child count is read next
            Assert.Throws<SqlException>(() => codes.Gen("00001"));
        }

        [Fact]
        public void AnOpeningStockAtItsOwnPriceNeedsEachRowsQuantityAndPriceAndNoRowTwice()
        {
            Partners(); // the modules booted
            var openings = IocManager.Instance.Resolve<IIniProductAppService>();
            // Row one has quantity 1 and price 2; row two, at __rowIndex 1, takes the values under
            // test, and Costing is Specified so each row carries its own price.
            IniProductInput Opening(decimal? qty, decimal? price) => new IniProductInput
            {
                PID = 3, WID = 1, Costing = (int)CostType.Specified,
                PublicEntity = new List<IniProductDetailInput> { new IniProductDetailInput { Qty = 1, CostPrice = 2 }, new IniProductDetailInput { __rowIndex = 1, Qty = qty, CostPrice = price } },
            };

            // RowIndex and the row numbers in messages are one-based: __rowIndex 1 is reported as
            // row 2.
            var refused = openings.Save(Opening(null, 3), 1).Errors[0];
            Assert.Equal(("第【2】行没有填写数量", 2, "qty"), (refused.ErrorMessage, refused.RowIndex, refused.Field));
            refused = openings.Save(Opening(1, null), 1).Errors[0];
            Assert.Equal(("列表1第【2】行没有填写合法的单价", 2, "costprice"), (refused.ErrorMessage, refused.RowIndex, refused.Field));
            // with no batch, free item or dates in use, two rows of one price are the same stock
            refused = openings.Save(Opening(1, 2), 1).Errors[0];
            // Opening(1, 2) repeats row one's price of 2, the duplicate this last check reports.
            Assert.Equal(("列表1 第【2】行与【1】行存在相同的单价", 2), (refused.ErrorMessage, refused.RowIndex));
        }
    }
}

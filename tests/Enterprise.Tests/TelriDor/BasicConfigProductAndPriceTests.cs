using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Castle.DynamicProxy;
using TelriDor.DbConnection;
using TelriDor.Web;
using TelriDor.Web.BasicConfigModules.Application.Dto.Ptype;
using TelriDor.Web.BasicConfigModules.Base.PriceInfo;
using TelriDor.Web.BasicConfigModules.Base.PriceStrategy.DataSources;
using TelriDor.Web.BasicConfigModules.Base.PriceStrategy.Dtos;
using TelriDor.Web.BasicConfigModules.Base.Ptype;
using TelriDor.Web.BasicConfigModules.Base.Ptype.PageRefrences;
using TelriDor.Web.BasicConfigModules.Domain.Model.Ptype;
using TelriDor.Web.BasicConfigModules.Domain.Model.StypePriceInfo;
using TelriDor.Web.BasicConfigModules.Domain.Repositories.StypePriceInfo;
using TelriDor.Web.BasicConfigModules.Domain.Services.Combination;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Operator;
using Galbenia.Web;
using Xunit;
using IocManager = Galbenia.Dependency.IocManager;
using SalePriceStrategyPage = TelriDor.Web.BasicConfigModules.Base.PriceStrategy.SalePriceStrategy.SalePriceStrategy;
using static Enterprise.Tests.TelriDorBasicConfig.BasicConfigBoot;

namespace Enterprise.Tests.TelriDorBasicConfig
{
    /// <summary>
    /// The product and price pages of the basic configuration (037 Ptype, PriceInfo, PriceStrategy): a product's
    /// save through its edit page, the price tracking options' save, the sale price order's save and its list,
    /// behind the login, up to the account database; the product's required fields and the pages' rights.
    /// </summary>
    // alone: it boots the modules into the shared container
    [Collection("ContentRoot")]
    public class BasicConfigProductAndPriceTests
    {
        private static SavePtypeInput Product(string userCode, string fullName) => new SavePtypeInput
        {
            Id = -1, ParId = "00001", UserCode = userCode, FullName = fullName,
            Units = new List<PTypeUnitEntity>(), EntryCodes = new Dictionary<string, MultCodeDto>(),
        };

        [Fact]
        public void AProductSavedThroughItsEditPageReachesTheAccountDatabase()
        {
            using var login = LoggedIn();
            // the page's Save web method hands the product to its app service, whose validator looks for another
            // product of the same name first; a fault in the check comes back under its own heading
            var e = Assert.ThrowsAny<Exception>(() => new PtypeEdit().Save(Product("P01", "商品甲")));
            Assert.StartsWith("商品数据校验过程：", e.Message);
        }

        [Fact]
        public void AProductWithoutNameOrWithTheSystemsCodeOrNameIsRefusedBeforeTheDatabase()
        {
            using var login = LoggedIn();
            var page = new PtypeEdit();

            var refused = page.Save(Product("P01", ""));
            Assert.Equal((-1, "名称不能为空!"), (refused.Id, refused.Message));
            refused = page.Save(Product(null, "商品甲"));
            Assert.Equal((-1, "编号不能为空!"), (refused.Id, refused.Message));
            refused = page.Save(Product("0", "商品甲"));
            Assert.Equal((-1, "与系统商品编号重复，不能输入这样的商品编号！"), (refused.Id, refused.Message));
            refused = page.Save(Product("P01", "全部商品"));
            Assert.Equal((-1, "与系统商品名称重复，不能输入这样的商品名称！"), (refused.Id, refused.Message));
        }

        [Fact]
        public void ThePriceTrackingOptionsSaveReachesTheAccountDatabase()
        {
            using var login = LoggedIn();
            // one UPDATE of Bas_PriceTrackConfig a posted option, in one transaction
            Assert.ThrowsAny<SqlException>(() => new PriceTrackOptions().Save(new Dictionary<string, object> { { "buybtypeflag", 1 } }));
        }

        [Fact]
        public void TheSalePriceOrdersSaveAndListReachTheAccountDatabase()
        {
            using var login = LoggedIn();
            Assert.ThrowsAny<SqlException>(() => new SalePriceStrategyPage().SavePriceStrategy(new List<PriceStrategyDto> { new PriceStrategyDto { PriorityOrder = 1, PriceType = "retailprice" } }));
            // the page's list runs Web_GetPriceRoles with the product tag and the use by position: their names are
            // read from the procedure first
            Assert.ThrowsAny<SqlException>(() => new SalePriceStrategyDataSourceProvider(1).GetQuery(false));
        }

        // a database that takes every call and answers nothing, noting each value it is given
        private class Noting : IInterceptor
        {
            public readonly List<object> Set = new List<object>();
            public void Intercept(IInvocation invocation)
            {
                if (invocation.Method.Name.StartsWith("set_")) Set.Add(invocation.Arguments[0]);
                var type = invocation.Method.ReturnType;
                invocation.ReturnValue = type == typeof(string) ? "" : type.IsInterface ? new ProxyGenerator().CreateInterfaceProxyWithoutTarget(type, this)
                    : type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
            }
        }

        [Fact]
        public void ABranchsBatchPriceUpdateHandsTheProcedureItsProductConditions()
        {
            var database = new Noting();
            new StypePmPriceRepository(new ProxyGenerator().CreateInterfaceProxyWithoutTarget<IDbContext>(database))
                .SaveBatchUpdata(new StypePmPriceBatchEntity { PtypeidFilter = "00001", PtypeFilter = " AND pt.usercode LIKE '%P01%' " });
            // @ptypefilter carries the code and name conditions, @ptypeidfilter the chosen product type
            Assert.Contains(" AND pt.usercode LIKE '%P01%' ", database.Set);
        }

        [Fact]
        public void ABatchStopMarksTheBundleTemplatesDeletedAndABatchStartClearsTheMark()
        {
            Noting stop = new Noting(), start = new Noting();
            new CombinationProductQueryDomainService(new ProxyGenerator().CreateInterfaceProxyWithoutTarget<IDbContextFactory>(stop)).CombinationProductBatchStop("3");
            new CombinationProductQueryDomainService(new ProxyGenerator().CreateInterfaceProxyWithoutTarget<IDbContextFactory>(start)).CombinationProductBatchStart("3");
            Assert.Equal((true, false, false, true), (stop.Set.Contains(1), stop.Set.Contains(0), start.Set.Contains(1), start.Set.Contains(0)));
        }

        [Fact]
        public void ThePricePagesEntryAndTheProductPagesViewAreCheckedAgainstTheUsersRights()
        {
            using var login = LoggedIn();
            var rights = IocManager.Instance.Resolve<ILimitValidatorManager>();
            // a user whose rights the account database does not give is refused the price table page (its authority
            // is the entry, SaveDraft) and the product page (SeePage, the view); a right no rule names is let through
            Assert.Equal(LimitValidatorStatus.NonAuthority, rights.InvokePage(new PriceBaseData()));
            Assert.Equal(LimitValidatorStatus.NonAuthority, rights.InvokePage(new PtypeEdit()));
            Assert.True(new PriceBaseDataPageLimit().Invoke(new DefaultLimitData { LimitEnum = PriceBaseDataPagePowerItem.Import }));
        }
    }
}

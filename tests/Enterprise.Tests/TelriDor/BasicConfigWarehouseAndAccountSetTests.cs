using System;
using System.Data.SqlClient;
using Galbenia.Web;
using TelriDor.Web;
using AccountSetPage = TelriDor.Web.BasicConfigModules.AccountSet.AccountSet;
using TelriDor.Web.BasicConfigModules.AccountSet;
using TelriDor.Web.BasicConfigModules.Application.Dto.Stock;
using TelriDor.Web.BasicConfigModules.Application.Services.Stock;
using TelriDor.Web.BasicConfigModules.Base.Stock;
using TelriDor.Web.BasicConfigModules.Base.Stock.DataSources;
using TelriDor.Web.BasicConfigModules.Base.Stock.PageRefrences;
using Xunit;
using IocManager = Galbenia.Dependency.IocManager;
using static Enterprise.Tests.TelriDorBasicConfig.BasicConfigBoot;

namespace Enterprise.Tests.TelriDorBasicConfig
{
    /// <summary>
    /// The warehouse pages (037 Base/Stock) and the account set page (037 AccountSet), behind the login
    /// (the user put into the session as LoginService does once its licence check has passed): a
    /// warehouse's save and its list up to the account database, the warehouse's required name and code,
    /// and the account set's save refusing empty data before it reads the account list on the master
    /// database.
    /// </summary>
    // alone: it boots the modules into the shared container and sets the current request
    [Collection("ContentRoot")]
    public class BasicConfigWarehouseAndAccountSetTests
    {
        private static SaveStockInput Warehouse(string fullName, string userCode) => new SaveStockInput { FullName = fullName, UserCode = userCode, Parid = "00000" };

        [Fact]
        public void AWarehousesSaveThroughItsPageAndItsListReachTheAccountDatabase()
        {
            using var login = LoggedIn();
            // the page's Save web method hands the warehouse to its app service, which adds it
            SaveStockOutput saved = null;
            var error = Record.Exception(() => saved = new StockList().Save(Warehouse("主仓库", "K01")));
            Assert.Contains("establishing a connection to SQL Server", error?.Message ?? saved.Message);
            // the list page's grid (which opens empty) runs the warehouse list procedure when queried
            Assert.ThrowsAny<SqlException>(() => new StockListPagerDataSource(new StockListPageParams()).QueryData);
        }

        [Fact]
        public void AWarehouseWithoutNameOrCodeIsRefusedBeforeTheDatabase()
        {
            using var login = LoggedIn();
            var warehouses = IocManager.Instance.Resolve<IStockAppService>();
            var refused = warehouses.SaveStock(Warehouse("", "K01"));
            Assert.Equal((-1, "名称不能为空!"), (refused.Id, refused.Message));
            Assert.Equal("编号不能为空!", warehouses.SaveStock(Warehouse("主仓库", null)).Message);
        }

        [Fact]
        public void AnAccountSetsSaveRefusesNoDataAndAnEmptyNameOrCodeAndOtherwiseReadsTheAccountList()
        {
            using var login = LoggedIn();
            var page = new AccountSetPage();

            var refused = page.DoSave(null);
            Assert.Equal((-1, "传入数据不能为空！"), (refused.Code, refused.Message));
            refused = page.DoSave(new AccountSetSaveDto { AccountName = "", AccountCode = "001" });
            Assert.Equal((-1, "账套名称或账套编号不能为空！"), (refused.Code, refused.Message));
            // the session's account database is looked up in the master database's account list first
            Assert.ThrowsAny<SqlException>(() => page.DoSave(new AccountSetSaveDto { AccountName = "总账套", AccountCode = "001", AccountActive = 1, AccountDisplay = 1 }));
        }
    }
}

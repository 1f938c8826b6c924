using System;
using System.Data.Common;
using TelriDor.Web.BasicConfigModules.Application.Dto.Area;
using TelriDor.Web.BasicConfigModules.Base.AC_Currency;
using TelriDor.Web.BasicConfigModules.Base.Area;
using TelriDor.Web.BasicConfigModules.Base.Bank;
using TelriDor.Web.BasicConfigModules.Base.Bank.Dtos;
using TelriDor.Web.BasicConfigModules.Base.BankAccount;
using TelriDor.Web.BasicConfigModules.Base.BankAccount.Dtos;
using TelriDor.Web.BasicConfigModules.Base.Carriage;
using TelriDor.Web.BasicConfigModules.Base.Carriage.Dtos;
using TelriDor.Web.BasicConfigModules.ExpressSet;
using TelriDor.Web.Core.Operator;
using Xunit;
using static Enterprise.Tests.TelriDorBasicConfig.BasicConfigBoot;
using HashObject = Galbenia.Web.Script.HashObject;
using IocManager = Galbenia.Dependency.IocManager;

namespace Enterprise.Tests.TelriDorBasicConfig
{
    /// <summary>
    /// The basic-data pages of 037's Base folder: a bank's save and the bank account list's query through
    /// their pages behind the login, up to the SQL they send; the rules the bank account's closing and the
    /// area's save check before the database; the rights the courier company list's, the currencies' and the
    /// carriage units' changes ask for.
    /// </summary>
    // alone: it boots the modules into the shared container and sets the current request
    [Collection("ContentRoot")]
    public class BasicConfigBankAndAreaTests
    {
        [Fact]
        public void ABanksSaveThroughItsPageReachesTheAccountDatabase()
        {
            using var login = LoggedIn();
            // the page hands the bank to the module's per-database service, which runs Gp_AddOrEditTe_Bank
            Assert.ThrowsAny<DbException>(() => new BankEdit().Save(new BankDto { Type = 1, UserCode = "B01", FullName = "工商银行" }));
        }

        [Fact]
        public void TheBankAccountListsQueryReachesTheAccountDatabase()
        {
            using var login = LoggedIn();
            var accounts = new BankAccountListPagerDataSource();
            accounts.SetQueryParams(new HashObject { ["usercode"] = "Y01", ["isdestory"] = 1 });

            Assert.ThrowsAny<DbException>(() => accounts.GetQuery());
        }

        [Fact]
        public void ABankAccountIsNotClosedBeforeTheDayItWasOpened()
        {
            using var login = LoggedIn();
            var page = new BankAccountCancel();
            var opened = new DateTime(2024, 5, 1);

            var refused = Assert.Throws<Exception>(() => page.Cancel(new BankAccountCancellationDto { Id = 1, CreateDate = opened, DestroyDate = opened.AddDays(-1) }));
            Assert.Equal("银行销户日期必须大于或者等于开户日期!!", refused.Message);
            // closed on the day it was opened, it goes on to the database
            Assert.ThrowsAny<DbException>(() => page.Cancel(new BankAccountCancellationDto { Id = 1, CreateDate = opened, DestroyDate = opened }));
        }

        [Fact]
        public void AnAreasSaveThroughItsPageIsRefusedAnEmptyNameOrCode()
        {
            using var login = LoggedIn();
            var page = new AreaList();

            var refused = page.Save(new SaveAreaInput { UserCode = "01" });
            Assert.Equal((-1, "名称不能为空!"), (refused.Id, refused.Message));
            refused = page.Save(new SaveAreaInput { FullName = "华东" });
            Assert.Equal((-1, "编号不能为空!"), (refused.Id, refused.Message));
        }

        [Fact]
        public void ANewAreaMarkedMinusOneIsRefusedAnEmptyName()
        {
            using var login = LoggedIn();
            var refused = new AreaList().Save(new SaveAreaInput { ARID = -1, UserCode = "01" });
            Assert.Equal((-1, "名称不能为空!"), (refused.Id, refused.Message));
        }

        [Fact]
        public void TheCourierCompanyListsChangesAreCheckedAgainstTheUsersRights()
        {
            using var login = LoggedIn();
            var rights = IocManager.Instance.Resolve<ILimitValidatorManager>();
            var page = new ExpressCMPManagement();
            LimitValidatorStatus Ask(string method, params object[] args) => rights.InvokeMethod(page, typeof(ExpressCMPManagement).GetMethod(method), args);
            // the stop, delete and default web methods ask the stop, delete and modify rights, which the account
            // database does not give this user, before a company is changed
            Assert.Equal(LimitValidatorStatus.NonAuthority, Ask("StopOr", "1,2", 1));
            Assert.Equal(LimitValidatorStatus.NonAuthority, Ask("Delete", "1,2"));
            Assert.Equal(LimitValidatorStatus.NonAuthority, Ask("DeleteAll"));
            Assert.Equal(LimitValidatorStatus.NonAuthority, Ask("Default", 1));
        }

        [Fact]
        public void TheCurrenciesChangesAreCheckedAgainstTheUsersRights()
        {
            using var login = LoggedIn();
            // a new currency, a change of one and a delete (type 3) ask the add, modify and delete rights, which the
            // account database does not give this user, before GP_SaveCurrency is run
            foreach (var data in new[] { new HashObject { ["cid"] = 0, ["type"] = 1 }, new HashObject { ["cid"] = 2, ["type"] = 2 }, new HashObject { ["cid"] = 2, ["type"] = 3 } })
            {
                Assert.Equal("没有操作权限", new Ac_CurrencyAdd().Save(data));
                Assert.Throws<UnauthorizedAccessException>(() => new Ac_CurrencyManner().DoUpdate(data));
            }
        }

        [Fact]
        public void TheCarriageUnitsChangesAreCheckedAgainstTheUsersRights()
        {
            using var login = LoggedIn();
            // a new unit and a change of one ("m") ask the add and modify rights, which this user lacks
            Assert.Throws<UnauthorizedAccessException>(() => new CarriageUnitListEdit().AddOrEdit(new CarriageUnitDto { UserCode = "C01", FullName = "顺丰" }));
            Assert.Throws<UnauthorizedAccessException>(() => new CarriageUnitListEdit().AddOrEdit(new CarriageUnitDto { ID = "1", OpType = "m", UserCode = "C01", FullName = "顺丰" }));
        }
    }
}

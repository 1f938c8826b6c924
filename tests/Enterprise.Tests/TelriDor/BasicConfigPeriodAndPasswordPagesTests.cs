using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Galbenia.Web;
using TelriDor.Web;
using TelriDor.Web.BasicConfigModules.SysManage.AcPeriodConfigurations;
using TelriDor.Web.CoreModules.UI.Tools.Excel.PacketWholeExcel;
using TelriDor.Web.OpManage.AccountManagement.ModflyAccount.Dto;
using Xunit;
using static Enterprise.Tests.TelriDorBasicConfig.BasicConfigBoot;

namespace Enterprise.Tests.TelriDorBasicConfig
{
    /// <summary>
    /// The start's pages that waited for 037: the account period page's save reaches the account database, and the
    /// first-login password page refuses an empty or unconfirmed password before it looks the account up in the
    /// master list, which a sound request reaches.
    /// </summary>
    // alone: it sets the current request that HttpContext.Current reads and boots the modules into the shared container
    [Collection("ContentRoot")]
    public class BasicConfigPeriodAndPasswordPagesTests
    {
        [Fact]
        public void TheAccountPeriodPagesSaveReachesTheAccountDatabase()
        {
            using var login = LoggedIn();
            var months = new List<Ac_Period_Model>();
            for (int i = 1; i <= 12; i++)
            {
                var begin = new DateTime(2024, i, 1);
                months.Add(new Ac_Period_Model { fyear = 2024, fperiod = i, fbegin = begin, fend = begin.AddMonths(1).AddDays(-1), fday = DateTime.DaysInMonth(2024, i) });
            }

            Assert.ThrowsAny<SqlException>(() => new PeriodSet().Save(
                new AccountSettingDto { FYear = "2024", Period = "1", UserCode = "C1", FullName = "总公司", Name = "总公司" },
                new Dictionary<string, IList<Ac_Period_Model>> { ["2024"] = months }));
        }

        [Fact]
        public void ThePasswordPageRefusesAnEmptyOrUnconfirmedPasswordAndLooksASoundOneUpInTheMasterList()
        {
            using var login = LoggedIn();
            var page = new LoginPasswordSet();
            LoginPasswordDto Dto(string newPassword, string confirm, int eid = 5, int account = 3) =>
                new LoginPasswordDto { EId = eid, AccountId = account, OrginalPassword = "123456", NewPassword = newPassword, ConfirmPassword = confirm };

            Assert.Equal("DATA_NULL", page.PasswordSave(null).Code);
            Assert.Equal("PWD_EMPTY", page.PasswordSave(Dto("", "")).Code);
            Assert.Equal("PWD_NOT_EQ", page.PasswordSave(Dto("abc123", "abc124")).Code);
            Assert.Equal("EID_ZERO", page.PasswordSave(Dto("abc123", " abc123 ", eid: 0)).Code); // confirmation compared trimmed
            Assert.Equal("ACCOUNT_ZERO", page.PasswordSave(Dto("abc123", "abc123", account: 0)).Code);

            // a sound request asks the master account list for the account's database: the connection error
            var reached = page.PasswordSave(Dto("abc123", "abc123"));
            Assert.Equal("ERROR", reached.Code);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Galbenia.Web;
using Galbenia.Web.Script;
using TelriDor.Web;
using TelriDor.Web.BasicConfigModules.SysManage.BillConfigurations;
using TelriDor.Web.BasicConfigModules.SysManage.BillConfigurations.BillAuditConfig;
using TelriDor.Web.BasicConfigModules.SysManage.BillConfigurations.BillCodes;
using TelriDor.Web.BasicConfigModules.SysManage.BillConfigurations.DefineConfig;
using TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations;
using Xunit;
using IocManager = Galbenia.Dependency.IocManager;
using TextDefineSaver = TelriDor.Web.BasicConfigModules.SysManage.BillConfigurations.DefineConfig.TextDefine.TextDefine;
using static Enterprise.Tests.TelriDorBasicConfig.BasicConfigBoot;

namespace Enterprise.Tests.TelriDorBasicConfig
{
    /// <summary>
    /// System management's bill configurations and user limit configurations (037): the bill code setting's save,
    /// the bill options page and the audit settings list up to the SQL they send, an operator's rights read through
    /// the user limit page, behind the login; then the rules those jobs rest on.
    /// </summary>
    // alone: it sets the current request that HttpContext.Current reads and boots the modules into the shared container
    [Collection("ContentRoot")]
    public class BasicConfigBillAndUserLimitSettingsTests
    {
        [Fact]
        public void TheModuleRegistersEachCustomFieldKindsSaverUnderTheKindsName()
        {
            using var login = LoggedIn();

            // the custom field page's save finds a kind's saver by the kind's name (UserDefineManger)
            Assert.IsType<TextDefineSaver>(IocManager.Instance.Resolve<IUerDefineConfigManger>(DefineFiledTypeEnum.TextDefine.ToString()));
        }

        [Fact]
        public void ABillCodeSettingSavedThroughItsPageReachesTheAccountDatabase()
        {
            using var login = LoggedIn();
            var page = new BillNumberSetting();

            Assert.ThrowsAny<SqlException>(() => page.Save(new BillCodeOptions { BillType = 11, Prefix = "XK", Code1 = "YYYY年MM月DD日" }));
            // the prefix check asks whether another bill type uses it
            Assert.ThrowsAny<SqlException>(() => page.GetBillCodePrefix(new BillCodeOptions { BillType = 11, Prefix = "XK" }));
        }

        [Fact]
        public void TheBillOptionsPageAsksTheAccountDatabaseWhetherThePaymentSettingMayChange()
        {
            using var login = LoggedIn();

            Assert.ThrowsAny<SqlException>(() => new BillConfiguration().CheckPaymentForBill());
        }

        [Fact]
        public void TheBillAuditSettingsAreListedFromTheAccountDatabase()
        {
            using var login = LoggedIn();
            var settings = new BillAuditConfigListDataProvider(new BillAuditConfigListPageParams());

            Assert.ThrowsAny<SqlException>(() => settings.QueryData);
        }

        [Fact]
        public void TheAuditReasonDialogOfABillTypeWithNoPresetReasonsListsNone()
        {
            using var login = LoggedIn();

            // a stock count bill has no preset reasons: the dialog counts and lists an empty list
            Assert.Empty(new BillAuditConfigReason().GetDefaultReason(global::TelriDor.Web.Models.BillType.COUNT_VCHTYPE));
        }

        [Fact]
        public void AnOperatorsRightsAreReadThroughTheUserLimitPage()
        {
            using var login = LoggedIn();

            Assert.ThrowsAny<SqlException>(() => new UserLimitConfig().GetOperatorLimit("00002", 0));
        }

        [Fact]
        public void ANewPasswordOutsideSixToTwentyCharactersIsRefusedBeforeTheOldOneIsChecked()
        {
            using var login = LoggedIn();
            var page = new ModifyOperatorPassword();

            // the spaces around it do not count
            var tooShort = page.ModifyPassword(new ModifyOpertorPasswordDto { EID = 5, OrgPwd = "old", NewPwd = " 12345 " });
            Assert.False(tooShort.IsSuccess());
            Assert.Equal("密码位数为6-20位", tooShort.Msg);
            // within the bounds, the operator's old password is read from the account database
            Assert.ThrowsAny<SqlException>(() => page.ModifyPassword(new ModifyOpertorPasswordDto { EID = 5, OrgPwd = "old", NewPwd = "123456" }));
        }

        [Fact]
        public void TheBillOptionsSaveWritesOnlyTheOptionsThatNameTheirSourceUnderTheirLowerCasedNames()
        {
            var entity = new BillConfigEntity { PaymentForPtype = 1, TopBuyPriceCheck = "1", saleOrderArLimit = "0", ShowBillHeaderIds = "3,12" };

            var options = ConfigOptionsCreator.Instance.CreateConfigOptions(entity);
            var saved = options.Where(o => o.Type != FromType.Unknown).ToDictionary(o => o.ConfigKey, o => o.ConfigValue);

            Assert.Equal(new HashSet<string> { "paymentforptype", "topbuypricecheck", "lowsalepricecheck", "ifmulticode", "saleorderarlimit" }, saved.Keys.ToHashSet());
            Assert.Equal(1, saved["paymentforptype"]);
            Assert.Equal("1", saved["topbuypricecheck"]);
            // the header fields' ids are no option: Web_SaveConfig never sees them
            Assert.Equal(FromType.Unknown, options.Single(o => o.ConfigKey == "showbillheaderids").Type);
        }

        [Fact]
        public void ARangeSetToAllIsCheckedBeforeItsTransactionWhileAnotherRangesFailureComesBackAsMinusOne()
        {
            using var login = LoggedIn();
            var ranges = new MultiLevelRangeSettingsHelper(null);

            // "all" (00000) is first checked by Web_CheckSelectLimitIsAll, outside the save's error handling
            Assert.ThrowsAny<SqlException>(() => ranges.SaveSettings(new HashObject { ["type"] = 0, ["eid"] = 5, ["typeID"] = "00000" }));
            // a single range's failure is reported to the page as -1
            Assert.Equal(-1, ranges.SaveSettings(new HashObject { ["type"] = 0, ["eid"] = 5, ["typeID"] = "00003" }));
        }
    }
}

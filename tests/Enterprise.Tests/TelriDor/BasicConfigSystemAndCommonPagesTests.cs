using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using Galbenia.Web;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.Web;
using TelriDor.Web.BasicConfigModules.Common.Excel.Helper;
using TelriDor.Web.BasicConfigModules.SysManage.AcPeriodConfigurations;
using TelriDor.Web.BasicConfigModules.SysManage.BalanceSetting;
using TelriDor.Web.BasicConfigModules.SysManage.BillCodeSeed;
using TelriDor.Web.BasicConfigModules.SysManage.ReportConfigurations.ReportColumn;
using TelriDor.Web.CoreModules.UI.Tools.Excel.PacketWholeExcel;
using Xunit;
using IocManager = Galbenia.Dependency.IocManager;
using DiyReportColumnConfigEntity = TelriDor.Web.DataValidate.SysManage.ReportConfigurations.DiyReportColumnConfigEntity;
using FunctionConfigBase = TelriDor.Web.BasicConfigModules.SysManage.FunctionConfigBase;
using UdColumn = TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList.UdColumn;
using static Enterprise.Tests.TelriDorBasicConfig.BasicConfigBoot;

namespace Enterprise.Tests.TelriDorBasicConfig
{
    /// <summary>
    /// System management and the common pages (037): the BOM template export found by its name, an account period
    /// year's save and year check answering SQL Server's own message, an account set restored from a backup, the bill
    /// code seed list and the report column settings up to the SQL they send, behind the login; then the checks the
    /// period save and the restore rest on.
    /// </summary>
    // alone: it sets the current request that HttpContext.Current reads and boots the modules into the shared container
    [Collection("ContentRoot")]
    public class BasicConfigSystemAndCommonPagesTests
    {
        // the bill code seed page's list, whose query its grid runs
        private sealed class SeedList : BillCodeSeedList.BillCodeSeedDataProvider
        {
            public SeedList(BillCodeSeedPageParam argument) : base(argument) { }
            public DataTable Run() => Query();
        }

        // a year of twelve calendar months, as the period page fills it
        private static List<Ac_Period_Model> Months(int year)
        {
            var months = new List<Ac_Period_Model>();
            for (int i = 1; i <= 12; i++)
            {
                var begin = new DateTime(year, i, 1);
                var end = begin.AddMonths(1).AddDays(-1);
                months.Add(new Ac_Period_Model { fyear = year, fperiod = i, fbegin = begin, fend = end, fday = (end - begin).Days + 1 });
            }
            return months;
        }

        private static ResultInfo Save(List<Ac_Period_Model> months) => new SetAcPeriod().SaveAcPeriodNew(new AcPeriodSaveDto
        {
            fyear = 2024, fperiod = 1, naturecount = 12,
            data = new Dictionary<string, IList<Ac_Period_Model>> { ["2024"] = months },
        });

        [Fact]
        public void TheBomTemplateExportIsFoundByTheNameThePacketManagerAsksForAndRefusesAMissingTemplate()
        {
            using var login = LoggedIn();

            // PacketExcelManger asks for ExcelType 1013 by "STANDARADBOM_IMPORT_PacketExcel"
            var packet = IocManager.Instance.Resolve<IPacketAppManger>("STANDARADBOM_IMPORT_PacketExcel");
            Assert.IsType<PacketBomAppManager>(packet);
            var result = packet.PacketExcel(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xls"), new List<UdColumn>(), Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xls"));
            Assert.Equal("ERROR", result.Code);
            Assert.Equal("文件不存在", result.Msg);
        }

        [Fact]
        public void TheAccountPeriodPageShowsSqlServersOwnMessageWhenItsSaveOrYearCheckFailsThere()
        {
            using var login = LoggedIn();

            // both calls catch SQL Server's error (here the connection error) and answer its message, as they answer a procedure's
            var saved = Save(Months(2024));
            var yearChecked = new SetAcPeriod().CheckDelYear(new AcYearsDto { year = "2024" });

            Assert.Equal(("DBTip", "SQLERROR"), (saved.Code, yearChecked.Code));
            Assert.Contains("SQL Server", saved.Msg);
            Assert.Contains("SQL Server", yearChecked.Msg);
        }

        [Fact]
        public void AnAccountPeriodYearIsRefusedUnlessItsPeriodsAreNumberedInOrderWithDaysAndFollowOneAnother()
        {
            using var login = LoggedIn();
            void Refused(Action<List<Ac_Period_Model>> spoil, string message)
            {
                var months = Months(2024);
                spoil(months);
                var result = Save(months);
                Assert.Equal("CheckNoPass", result.Code);
                Assert.Contains(message, result.Msg);
            }

            Refused(m => m[2].fday = 0, "第3行的期间天数为【0】天");
            Refused(m => m[0].fperiod = 0, "第1行没有填写会计期间");
            Refused(m => m[1].fperiod = 3, "第2行行会计期间不正确，应为2");
            Refused(m => m[4].fbegin = null, "第5行没有选择开始时间");
            Refused(m => m[4].fend = null, "第5行没有选择结束时间");
            // March beginning a day late leaves a gap after February
            Refused(m => m[2].fbegin = m[2].fbegin.Value.AddDays(1), "第3行的开始时间与上一条日期不连续");
        }

        [Fact]
        public void AnAccountSetRestoredFromABackupAsksTheDatabaseServerForTheBackupsFiles()
        {
            using var login = LoggedIn();

            Assert.ThrowsAny<SqlException>(() => new AddAccount().AddNewAccount(new HashObject { ["edFile"] = "/backup/erp.bak", ["dbName"] = "erp_9", ["ZTCode"] = "9", ["ZTName"] = "分公司" }));
        }

        [Fact]
        public void ABackupIsRestoredOnlyFromOneBakFileOnAPlainPathUnderANameThatDoesNotBeginWithADigit()
        {
            using var login = LoggedIn();
            var page = new AddAccount();

            Assert.True(page.DCheckInput("erp.bak", "/backup"));
            Assert.False(page.DCheckInput("erp.2024.bak", "/backup")); // one dot only
            Assert.False(page.DCheckInput("erp.zip", "/backup"));
            Assert.False(page.DCheckInput("erp.bak", "/back#up"));
            // the account set's name: a special character is flagged, and a name beginning with a digit is no
            // account set's (the display order passes over such databases)
            Assert.True(page.DCheckInputName("分公司#1"));
            Assert.False(page.DCheckInputName("分公司1"));
            Assert.True(page.IsNumber("2024账套"));
            Assert.False(page.IsNumber("账套2024"));
            Assert.False(page.IsNumber("  "));
            // a backup's size is read from the file itself
            var file = Path.GetTempFileName();
            try { Assert.False(page.IsOverLength(file)); } finally { File.Delete(file); }
        }

        [Fact]
        public void TheBillCodeSeedsAreListedFromTheAccountDatabase()
        {
            using var login = LoggedIn();
            var list = new SeedList(new BillCodeSeedPageParam { BillTypes = "11,45", StartDate = "2024-05-01", EndDate = "2024-05-31", flowtype = 1 });

            Assert.ThrowsAny<SqlException>(() => list.Run());
        }

        [Fact]
        public void TheReportColumnSettingsAreReadByTheirProcedureFromTheAccountDatabase()
        {
            using var login = LoggedIn();

            Assert.ThrowsAny<SqlException>(() => new DiyReportColumnConfig().BindData(1, 0));
        }

        [Fact]
        public void AReportColumnSettingsSaveThatFailsAtTheAccountDatabaseComesBackAsThatFailure()
        {
            using var login = LoggedIn();

            // not as a saved configuration
            Assert.ThrowsAny<SqlException>(() => new DiyReportColumnConfig().SaveData(new DiyReportColumnConfigEntity { ReportType = 1 }));
        }

        [Fact]
        public void ASelectorFolderIsDeletedWithItsSubfoldersAndTheFilesDirectlyInsideEach()
        {
            using var login = LoggedIn();
            var folder = Path.Combine(Path.GetTempPath(), "selector_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "grid", "cols"));
            File.WriteAllText(Path.Combine(folder, "list.js"), "");
            File.WriteAllText(Path.Combine(folder, "grid", "grid.js"), "");
            File.WriteAllText(Path.Combine(folder, "grid", "cols", "cols.js"), "");

            // as the system settings' save clears the selectors' cached folders when the counterparty setting changes
            new FunctionConfigBase().DeleteSelectorFile(folder);

            Assert.False(Directory.Exists(folder));
        }
    }
}

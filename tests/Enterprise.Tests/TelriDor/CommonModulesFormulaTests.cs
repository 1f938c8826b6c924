/*
 * Checks the common module's boot and the two report formula engines. The voucher fact boots the
 * module graph into the process-wide IocManager, and only registers the database factory and
 * initializes where no earlier boot has done so. It can therefore run before or after other
 * members of the collection. The formula facts build small DataTables, pass ReportFormulaEntity
 * lists made by Formula to CalcFormula, and read the computed cells back from the same table. The
 * print count fact needs neither a boot nor a database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galbenia.Web;
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules;
using TelriDor.Web.CommonModules.AcService;
using TelriDor.Web.CommonModules.Formula;
using TelriDor.Web.CommonModules.Print;
using TelriDor.Web.Core.Connection;
using TelriDor.Web.FrameWorks.Application;
using TelriDor.Web.FrameWorks.Modules;
using Xunit;
using IocManager = Galbenia.Dependency.IocManager;

namespace Enterprise.Tests.TelriDorCommonModules
{
    /// <summary>
    /// As the core module (044) and the VIP module (023), which depend on the common modules' module
    /// </summary>
    [DependsOn(typeof(CommonModule))]
    public class CommonFormulaStartModule : AppModule { }

    /// <summary>
    /// The common modules (041): the module with the accounting SDK's services, report formulas worked
    /// out over a report's rows through the JavaScript engine, and the print count's first check.
    /// </summary>
    // alone: it boots the modules into the shared container
    [Collection("ContentRoot")]
    public class CommonModulesFormulaTests
    {
        /// <summary>
        /// Builds a formula setting: field is the column the result is written to, formula is the
        /// expression run on each row, type is the .NET type name of that column, and columns are
        /// the fields the expression reads.
        /// </summary>
        private static ReportFormulaEntity Formula(string field, string formula, string type, params string[] columns)
            => new ReportFormulaEntity { DataField = field, UDFormulaValue_After = formula, DataType = type, Detail = columns };

        [Fact]
        public void TheCommonModuleRegistersTheAccountingServicesAndABatchOfVouchersReachesTheAccountingDatabase()
        {
            // IocManager.Instance is one container for the whole process, so each step below is
            // guarded by an IsRegistered check instead of assuming a fresh container.
            var ioc = IocManager.Instance;
            ioc.InstallGalbeniaWeb().InstallGalbeniaCacheService();
            var app = AppBootstrapper.Create<CommonFormulaStartModule>();
            // UseSqlServer is called only when no IDbContextFactory is registered yet, so the
            // shared container never gets a second registration.
            if (!ioc.IsRegistered<IDbContextFactory>()) app.UseSqlServer();
            // the common module registers the accounting SDK's services once a process: another test may have booted it
            if (!ioc.IsRegistered<Tallenex.Sdk.S3.IVoucherService>()) app.Initialize();

            Assert.IsType<Tallenex.Sdk.S3.VoucherService>(ioc.Resolve<Tallenex.Sdk.S3.IVoucherService>());
            Assert.IsType<Tallenex.Sdk.S3.Service.BillDeleteService>(ioc.Resolve<Tallenex.Sdk.S3.Service.IBillDeleteService>());
            // the two formula engines, by the names the report formula setting picks them by
            Assert.IsType<JsReportFormula>(ioc.Resolve<IReportFormulaBase>("JsReportFormula"));
            Assert.IsType<ComupteReportFormula>(ioc.Resolve<IReportFormulaBase>("ComupteReportFormula"));

            // no accounting account is logged in here: each bill's voucher fails at the accounting database's
            // connection, on its own, and is counted so
            var result = new AcService().BatchCreateVouchers(new Dictionary<int, long[]> { [11] = new long[] { 5, 6 }, [34] = new long[] { 7 } });
            // The batch answers code 200 even when every voucher fails: the two bill types hold
            // three bills in all (5 and 6, then 7), so Fail is 3 and Success is 0.
            Assert.Equal(200, result.code);
            Assert.Equal(3, result.data.Fail);
            Assert.Equal(0, result.data.Success);
        }

        /// <summary>
        /// Worked rounding: row one is 2 × 1.125 = 2.25, which DigitNum 1 rounds to 2.3 (half away
        /// from zero; half to even would give 2.2). Row two is 3 × 0.5 = 1.5, which already has one
        /// digit.
        /// </summary>
        [Fact]
        public void AFormulaIsWorkedOutOnEachRowAndRoundedHalfAwayFromZero()
        {
            var table = new DataTable();
            table.Columns.Add("qty", typeof(decimal));
            table.Columns.Add("price", typeof(decimal));
            table.Columns.Add("amount", typeof(decimal));
            table.Rows.Add(2m, 1.125m, DBNull.Value);
            table.Rows.Add(3m, 0.5m, DBNull.Value);
            var amount = Formula("amount", "qty*price", "System.Decimal", "qty", "price");
            amount.DigitNum = 1;

            // The computed values land in the amount column of the same table; the empty
            // ColumnDetail map and the "_instead" suffix are passed the same way in every fact
            // here.
            new JsReportFormula().CalcFormula(new[] { amount }, table, new Dictionary<string, ColumnDetail>(), "_instead");

            Assert.Equal(2.3m, table.Rows[0]["amount"]);
            Assert.Equal(1.5m, table.Rows[1]["amount"]);
        }

        [Fact]
        public void TheScriptGetsItsFunctionsAndTextThatStartsWithZeroStaysText()
        {
            var table = new DataTable();
            table.Columns.Add("kind", typeof(string));
            table.Columns.Add("code", typeof(string));
            table.Columns.Add("inlist", typeof(string));
            table.Columns.Add("label", typeof(string));
            // Row one's kind "b" matches the "B" in the iin list, so the list check ignores case.
            // Its code "001" must keep both zeros, which it would lose if read as the number 1.
            table.Rows.Add("b", "001", null, null);
            table.Rows.Add("c", "12", null, null);

            new JsReportFormula().CalcFormula(new[]
            {
                Formula("inlist", "iin('A,B', kind) ? 'in' : 'out'", "System.String", "kind"),
                Formula("label", "code + '-x'", "System.String", "code")
            }, table, new Dictionary<string, ColumnDetail>(), "_instead");

            Assert.Equal("in", table.Rows[0]["inlist"]);
            Assert.Equal("out", table.Rows[1]["inlist"]);
            Assert.Equal("001-x", table.Rows[0]["label"]);
            Assert.Equal("12-x", table.Rows[1]["label"]);
        }

        [Fact]
        public void AFormulaThatFailsLeavesItsCellsEmptyAndAStoredErrorShowsOnEveryRow()
        {
            var table = new DataTable();
            table.Columns.Add("qty", typeof(decimal));
            table.Columns.Add("broken", typeof(decimal));
            table.Columns.Add("nan", typeof(decimal));
            table.Columns.Add("noted", typeof(string));
            // "qty *" cannot be parsed, and (4-4)/(4-4) is 0/0, which gives no number. Both leave
            // DBNull in a decimal column instead of throwing.
            table.Rows.Add(4m, 1m, 1m, null);
            var noted = Formula("noted", "qty", "System.String", "qty");
            // With ErrMsg set, the engine writes that message into the noted cell instead of qty's
            // value 4.
            noted.ErrMsg = "公式引用的栏目已删除";

            new JsReportFormula().CalcFormula(new[]
            {
                Formula("broken", "qty *", "System.Decimal", "qty"),
                Formula("nan", "(qty-qty)/(qty-qty)", "System.Decimal", "qty"),
                noted
            }, table, new Dictionary<string, ColumnDetail>(), "_instead");

            Assert.Equal(DBNull.Value, table.Rows[0]["broken"]);
            Assert.Equal(DBNull.Value, table.Rows[0]["nan"]);
            Assert.Equal("公式引用的栏目已删除", table.Rows[0]["noted"]);
        }

        [Fact]
        public void ATextCellWithAnApostropheIsQuotedInTheComputedFormula()
        {
            var table = new DataTable();
            table.Columns.Add("who", typeof(string));
            table.Columns.Add("label", typeof(string));
            // "01'A" puts an apostrophe together with a leading zero, so the result has to keep
            // the text whole and without quotes.
            table.Rows.Add("O'Brien", null);
            table.Rows.Add("01'A", null);

            new ComupteReportFormula().CalcFormula(new[] { Formula("label", "who + '!'", "System.String", "who") },
                table, new Dictionary<string, ColumnDetail>(), "_instead");

            Assert.Equal("O'Brien!", table.Rows[0]["label"]);
            Assert.Equal("01'A!", table.Rows[1]["label"]);
        }

        [Fact]
        public void TheScriptsRoundGoesHalfAwayFromZero()
        {
            // 2.5 rounds to 3 here, where Math.Round's default rounding to even would give 2.
            Assert.Equal(3m, JsReportFormula.round(2.5m, 0));
        }

        [Fact]
        public void AFormulaIsValidWhenTheScriptRunsWithEachColumnAsOne()
        {
            // Column names are given in 【】 brackets. Validity is decided by running the script, so
            // "return qty*" is refused.
            var columns = new List<string> { "【qty】", "【price】" };
            Assert.True(new JsReportFormula().CheckFormualValid(columns, "return qty*price"));
            Assert.False(new JsReportFormula().CheckFormualValid(columns, "return qty*"));
        }

        [Fact]
        public void APrintCountForAnUnknownBillTypeAnswersAtOnce()
        {
            // The bill number text "5" is parsed into BillNumberID 5, and the unknown type "x"
            // yields BillType -1.
            var count = new PrintRunnerServices().GetPrintCount("5", "x");
            Assert.Equal(-1, count.BillType);
            Assert.Equal(5, count.BillNumberID);
        }
    }
}

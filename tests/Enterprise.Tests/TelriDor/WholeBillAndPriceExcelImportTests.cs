using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Http;
using NPOI.XSSF.UserModel;
using TelriDor.Web;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Common.Excel;
using TelriDor.Web.Core.Import.WholeBillImport;
using TelriDor.Web.CoreModules.UI.Tools.Excel;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo;
using Xunit;
using IocManager = Galbenia.Dependency.IocManager;
using static Enterprise.Tests.TelriDorBasicConfig.BasicConfigBoot;

namespace Enterprise.Tests.TelriDorBasicConfig
{
    /// <summary>
    /// The whole-bill and price Excel imports (037's WholeImportData, PmPriceInfoImportData and PriceTrackImportData
    /// pages and 045's importers): a sheet built from its template read by its page and imported up to the SQL it
    /// sends, behind the login; then the checks a sheet's rows pass before the database.
    /// </summary>
    // alone: it sets the current request that HttpContext.Current reads and boots the modules into the shared container
    [Collection("ContentRoot")]
    public class WholeBillAndPriceExcelImportTests
    {
        // a sheet of the template's two header rows (a group row, the captions) and the given rows, by DataField
        internal static System.Web.HttpPostedFile Sheet(List<Column> columns, params Dictionary<string, string>[] rows)
        {
            var book = new XSSFWorkbook();
            var sheet = book.CreateSheet("sheet1");
            sheet.CreateRow(0).CreateCell(0).SetCellValue("基本信息");
            var heads = sheet.CreateRow(1);
            for (int c = 0; c < columns.Count; c++)
                heads.CreateCell(c).SetCellValue(columns[c].Caption);
            for (int r = 0; r < rows.Length; r++)
            {
                var row = sheet.CreateRow(r + 2);
                for (int c = 0; c < columns.Count; c++)
                    row.CreateCell(c).SetCellValue(rows[r].TryGetValue(columns[c].DataField, out var value) ? value : "");
            }
            var stream = new MemoryStream();
            book.Write(stream, true);
            stream.Position = 0;
            return new System.Web.HttpPostedFile(new FormFile(stream, 0, stream.Length, "file", "sheet.xlsx"));
        }

        // the template's columns, as a sheet read by them holds them
        private static DataTable Table(List<Column> columns, params Dictionary<string, string>[] rows)
        {
            var table = new DataTable();
            foreach (var column in columns) table.Columns.Add(column.DataField);
            table.Columns.Add("ErrMsg");
            foreach (var row in rows)
                table.Rows.Add(columns.Select(c => (object)(row.TryGetValue(c.DataField, out var value) ? value : "")).Append("").ToArray());
            return table;
        }

        private static Dictionary<string, string> Head(string code) => new Dictionary<string, string>
        {
            ["BillDate"] = "2024-03-05", ["BillCode"] = code, ["DealBtypeInfo"] = "华东商贸", ["EtypeInfo"] = "张三", ["KtypeInfo"] = "总仓",
        };

        private static Dictionary<string, string> Row(Dictionary<string, string> head, string product, string qty) =>
            new Dictionary<string, string>(head) { ["PtypeInfo"] = product, ["MQty"] = qty, ["PriceInfo"] = "12.5" };

        private static string NewCacheId() => "044b" + Guid.NewGuid().ToString("N").Substring(0, 8);

        [Fact]
        public void AWholeSaleOrderSheetIsReadByItsTemplateAndItsImportEndsAtTheConnectionError()
        {
            using (LoggedIn())
            {
                var columns = new ImportConfig((int)ExcelType.WholeSaleSheet).xmlConfig.TableColumn;
                var empty = new Dictionary<string, string>();
                var cacheId = NewCacheId();

                // the page reads the sheet by the template, keeps it for the import, then its order import checks the rows
                var result = new WholeImportData().LoadExcel(new global::TelriDor.Web.BasicConfigModules.Common.Excel.FileInfo
                {
                    CacheId = cacheId, ExcelType = (int)ExcelType.WholeSaleSheet,
                    ExcelFile = Sheet(columns, Row(Head("XS-001"), "P001", "2"), Row(empty, "P002", "3")),
                });
                var kept = ExcelDataCache.GetData(cacheId);
                Assert.Equal(2, kept.Rows.Count);
                Assert.Equal(("XS-001", "P002", 1), (kept.Rows[0]["BillCode"], kept.Rows[1]["PtypeInfo"], kept.Rows[1]["RowId"]));
                // the order import's checks need the account database: the page answers its failure
                Assert.False(result.IsSuccess());

                var import = new WholeBillOrderImport(ConnectionUtils.GetSessionConnectionString, 300, 0, 0, false, false);
                Assert.Throws<SqlException>(() => import.LoadVerify(kept, columns));
                var rows = ExcelDataConvert.DataTabelToList(kept);
                Assert.Throws<SqlException>(() => import.SaveExcelData(rows));

                // the page's order templates save through the providers named by their bill types
                foreach (var billType in new[] { 300, 301, 34, 11, 6, 45 })
                    Assert.NotNull(IocManager.Instance.Resolve<IWholeBillImport>(((WholeBillType)billType).ToString()));
            }
        }

        [Fact]
        public void AProductionTaskSheetUnderItsGroupRowIsReadInEveryColumn()
        {
            using (LoggedIn())
            {
                int kind = (int)ExcelType.SELFMADE_TASKBILL_VCHTYPE_DETAIL;
                var columns = new ImportConfig(kind).xmlConfig.TableColumn;
                var row = columns.ToDictionary(c => c.DataField, c => "v" + c.DataField);
                // the production import page reads its sheets with two header rows
                var table = new SelfImportService(new ImportConfig(kind).xmlConfig, kind, false, false).ExcelToBillDataTable(Sheet(columns, row), 2);
                Assert.Equal(columns.Select(c => "v" + c.DataField), table.Rows[0].ItemArray.Select(v => v.ToString()));
            }
        }

        [Fact]
        public void ASheetsRowsAreCheckedForTheirHeaderTheirNumbersAndTheirDatesBeforeTheDatabase()
        {
            using (LoggedIn())
            {
                var columns = new ImportConfig((int)ExcelType.WholeSaleSheet).xmlConfig.TableColumn;
                var import = new WholeBillOrderImport(ConnectionUtils.GetSessionConnectionString, 300, 0, 0, false, false);
                var empty = new Dictionary<string, string>();

                // a bill's next rows leave the header blank and take the row above's; a row fills the header or leaves it
                var table = import.CopyDataTable(Table(columns, Row(Head("XS-001"), "P001", "2"), Row(empty, "P002", "3"),
                    Row(new Dictionary<string, string> { ["BillCode"] = "XS-002" }, "P003", "1"), Row(empty, "P004", "1")), columns);
                Assert.Equal(("XS-001", "总仓", ""), (table.Rows[1]["BillCode"], table.Rows[1]["KtypeInfo"], table.Rows[1]["ErrMsg"]));
                Assert.Equal("每行的表头或全填或全不填", table.Rows[2]["ErrMsg"]);
                Assert.Equal("上一行数据不完整不能复制", table.Rows[3]["ErrMsg"]);
                var first = import.CopyDataTable(Table(columns, Row(new Dictionary<string, string> { ["BillCode"] = "XS-003" }, "P001", "1")), columns);
                Assert.Equal("第一行整单导入录单日期不能为空", first.Rows[0]["ErrMsg"]);

                // a quantity that isn't a number, a date that isn't one, a code past its length
                var head = Head("XS-004");
                var bad = new Dictionary<string, string>(head) { ["BillDate"] = "2024-02-30" };
                var checkedRows = import.DataPreCheckWhole(Table(columns, Row(head, "P001", "两件"), Row(bad, "P001", "1"),
                    Row(Head(new string('A', 51)), "P001", "1"), Row(head, "P001", "1.5")), columns);
                Assert.Equal("验证失败：数量的值【两件】必须为数值类型，请确认后重试！", checkedRows.Rows[0]["ErrMsg"]);
                Assert.Equal("验证失败：录单日期填写的日期格式不符合填写规范（规范格式为YYYY-MM-DD），不能导入", checkedRows.Rows[1]["ErrMsg"]);
                Assert.Equal("验证失败：您录入的单据编号的长度大于最大长度50 ,不支持导入，请确认后重试！", checkedRows.Rows[2]["ErrMsg"]);
                Assert.Equal("", checkedRows.Rows[3]["ErrMsg"]);
            }
        }

        [Fact]
        public void APriceInfoSheetIsCheckedByItsPageAndItsGoodRowsSaveUpToTheConnectionError()
        {
            using (LoggedIn())
            {
                var columns = new ImportConfig((int)ExcelType.PmPriceInfo).xmlConfig.TableColumn;
                var cacheId = NewCacheId();
                var page = new PmPriceInfoImportData();

                var loaded = page.LoadExcel(new global::TelriDor.Web.BasicConfigModules.Common.Excel.FileInfo
                {
                    CacheId = cacheId, ExcelType = (int)ExcelType.PmPriceInfo,
                    ExcelFile = Sheet(columns,
                        new Dictionary<string, string> { ["PUserCode"] = "P001", ["IsBaseUnit"] = "个", ["PreSalePrice1"] = "12.5" },
                        new Dictionary<string, string> { ["IsBaseUnit"] = "个", ["PreSalePrice1"] = "3" },
                        new Dictionary<string, string> { ["PUserCode"] = "P002", ["IsBaseUnit"] = "个", ["PreSalePrice1"] = "1.12345678901" }),
                });
                Assert.Equal(3, loaded.AffectCount);

                // a row with no product and a price past its digits (ten, the digits' default) answer their checks; the good row looks its product up
                var answer = page.UploadExcel(cacheId, "ResultKeyId_" + cacheId, 0).Split("\r\n");
                Assert.StartsWith("第1行 导入失败：", answer[0]);
                Assert.Contains("SQL Server", answer[0]);
                Assert.Equal("第2行 验证失败：商品信息不能为空，请确认后重试！", answer[1]);
                Assert.Equal("第3行 验证失败：您填写的售价1的价格小数位数大于10位！", answer[2]);
            }
        }

        [Fact]
        public void TwoPriceInfoSheetsLoadedInTurnEachImportTheirOwnRows()
        {
            using (LoggedIn())
            {
                var columns = new ImportConfig((int)ExcelType.PmPriceInfo).xmlConfig.TableColumn;
                var (first, second) = (NewCacheId(), NewCacheId());
                foreach (var (cacheId, product) in new[] { (first, ""), (second, "P002") })
                    new PmPriceInfoImportData().LoadExcel(new global::TelriDor.Web.BasicConfigModules.Common.Excel.FileInfo
                    {
                        CacheId = cacheId, ExcelType = (int)ExcelType.PmPriceInfo,
                        ExcelFile = Sheet(columns, new Dictionary<string, string> { ["PUserCode"] = product, ["IsBaseUnit"] = "个", ["PreSalePrice1"] = "3" }),
                    });

                // the first window imports its own row, not the one the second window loaded after it
                Assert.Equal("第1行 验证失败：商品信息不能为空，请确认后重试！\r\n", new PmPriceInfoImportData().UploadExcel(first, "ResultKeyId_" + first, 0));
            }
        }

        [Fact]
        public void APriceTrackSheetIsReadByItsPageAndItsRowsLookTheirPartnersAndProductsUpToTheConnectionError()
        {
            using (LoggedIn())
            {
                var columns = new ImportConfig((int)ExcelType.PriceTrack).xmlConfig.TableColumn;
                var cacheId = NewCacheId();
                var page = new PriceTrackImportData();

                var loaded = page.LoadExcel(new global::TelriDor.Web.BasicConfigModules.Common.Excel.FileInfo
                {
                    CacheId = cacheId, ExcelType = (int)ExcelType.PriceTrack, priceTrackType = "1", pricetype = 1,
                    ExcelFile = Sheet(columns, new Dictionary<string, string> { ["BtypeCode"] = "B01", ["ProductUserCode"] = "P001", ["UnitCode"] = "U1", ["price"] = "10" }),
                });
                Assert.Equal(1, loaded.AffectCount);

                var answer = page.UploadExcel(cacheId, "ResultKeyId_" + cacheId, 0, "1", 1);
                Assert.StartsWith("第1行 导入失败：", answer);
                Assert.Contains("SQL Server", answer);
            }
        }
    }
}

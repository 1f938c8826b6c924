using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Common.Excel;
using TelriDor.Web.Core.Import.Model;
using TelriDor.Web.CoreModules.UI.Tools.Excel;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.WholeBill;
using Xunit;
using static Enterprise.Tests.TelriDorBasicConfig.BasicConfigBoot;

namespace Enterprise.Tests.TelriDorBasicConfig
{
    /// <summary>
    /// 037's WholeImportData page over the master-data and whole-bill kinds whose column lists ship in 045: a sheet
    /// built from a kind's list is read by the page, its importer answers the row that leaves a required field
    /// empty and takes the other row up to the SQL it sends.
    /// </summary>
    [Collection("ContentRoot")]
    public class WholeImportDataKindsTests
    {
        // the importer the page's switch creates for the kind, with the page's bill type
        private static IExcelTransfer Importer(int kind, int bill)
        {
            string c = ConnectionUtils.GetSessionConnectionString;
            switch (kind)
            {
                case 1014: return new WorkShopExcel(c, 0, 0, 0, "410");
                case 1015: return new PtypeUserCodeExcelImport(c, 0, 0);
                case 1016: return new BtypeBrandDisExcelImport(c, 0);
                case 1022: case 1023: return new WholeBillImportGather(new WholeBillImportParam { Connection = c, BillType = bill });
                case 1024: case 1025: return new WholeBillImportOther(c, bill, 0, false, false);
                case 1026: case 1027: return new WholeBillAskPriceImport(c, bill, 0, 0, false, false);
                case 1028: return new WholeBillBuyRequestImport(c, bill, 0, 0, false, false);
                case 1029: case 1030: return new WholeBillAllotImport(c, bill, 0, 0, false, false);
                case 1033: return new WholeBillPacketImport(c, bill, 0, 0, false, false, -1);
                case 1034: return new WholeBillExpenseImport(c, bill, 0);
                case 1035: return new WholeBillSelfMadeTaskImport(c, bill, 0, 0, false, false, -1);
                case 1036: return new WholeBillSubcontractTaskImport(c, bill, 0, 0, false, false, -1);
                default: return new WholeSubcontractBillExpenseImport(c, bill, 0);
            }
        }

        [Theory]
        [InlineData(1014, 1014)] [InlineData(1015, 1015)] [InlineData(1016, 1016)] [InlineData(1022, 4)] [InlineData(1023, 66)]
        [InlineData(1024, 201)] [InlineData(1025, 202)] [InlineData(1026, 185)] [InlineData(1027, 184)] [InlineData(1028, 204)]
        [InlineData(1029, 17)] [InlineData(1030, 21)] [InlineData(1033, 16)] [InlineData(1034, 36)] [InlineData(1035, 701)]
        [InlineData(1036, 801)] [InlineData(1037, 806)]
        public void AKindsSheetIsReadByItsListAndItsImporterAnswersTheEmptyFieldAndTakesTheOtherRowToTheConnectionError(int kind, int bill)
        {
            using (LoggedIn())
            {
                var columns = new ImportConfig(kind).xmlConfig.TableColumn;
                Assert.NotEmpty(columns);
                var page = new WholeImportData();
                // the page answers the list for the bill type, or ends at the account settings it reads first
                var grid = Record.Exception(() => Assert.Equal(columns.Count, ((List<Column>)page.GetGridColumn(bill)["TableColumn"]).Count));
                Assert.True(grid == null || grid is SqlException, grid?.ToString());

                // a row with every required field, and one that leaves the first of them empty
                var required = columns.First(c => c.IsMustInput);
                var good = columns.Where(c => c.IsMustInput).ToDictionary(c => c.DataField,
                    c => c.DataType == "System.DateTime" ? "2024-03-05" : c.DataType == "System.String" ? "A1" : "2");
                var empty = new Dictionary<string, string>(good) { [required.DataField] = "" };
                var cacheId = "047" + Guid.NewGuid().ToString("N").Substring(0, 8);
                var loaded = page.LoadExcel(new global::TelriDor.Web.BasicConfigModules.Common.Excel.FileInfo
                {
                    CacheId = cacheId, ExcelType = kind, ExcelFile = WholeBillAndPriceExcelImportTests.Sheet(columns, empty, good),
                });
                var table = ExcelDataCache.Exsits(cacheId) ? ExcelDataCache.GetData(cacheId) : null;
                if (kind == 1014 || kind >= 1035)
                {
                    // the page loads the workshop's or the bill's user fields from the database before it keeps the sheet: read as it does
                    Assert.False(loaded.IsSuccess());
                    Assert.Null(table);
                    table = new ImportService(new ImportConfig(kind).xmlConfig).ExcelToDataTable(WholeBillAndPriceExcelImportTests.Sheet(columns, empty, good), 2, null, true, null, kind);
                    foreach (var name in new[] { "RowId", "result", "ErrMsg" }) table.Columns.Add(name);
                }
                Assert.Equal(2, table.Rows.Count);
                if (kind == 1014)
                {
                    // the workshop importer first loads the workshop's user fields (config module 410)
                    Assert.Throws<SqlException>(() => Importer(kind, bill));
                    return;
                }

                var importer = Importer(kind, bill);
                List<IHashObject> rows = null;
                var verify = Record.Exception(() => rows = importer.LoadVerify(table, columns));
                Assert.True(verify == null || verify is SqlException, verify?.ToString());
                Assert.Equal(kind < 1017 ? $"验证失败：{required.Caption}不能为空，请确认后重试！" : $"第一行整单导入{required.Caption}不能为空", table.Rows[0]["ErrMsg"]);
                Assert.Equal("", table.Rows[1]["ErrMsg"].ToString());

                List<ResultData> saved = null;
                var save = Record.Exception(() => saved = importer.SaveExcelData(rows ?? ExcelDataConvert.DataTabelToList(table)));
                Assert.True(save == null || save is SqlException, save?.ToString());
                Assert.Contains("SQL Server", save?.Message ?? saved[1].ErrMsg);
            }
        }
    }
}

using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Enterprise.Tests.TelriDorWeb;
using NPOI.XSSF.UserModel;
using TelriDor.Web.Authorizations;
using Xunit;
using ExcelDataCache = TelriDor.Web.BasicConfigModules.Common.Excel.ExcelDataCache;

namespace Enterprise.Tests.TelriDorCoreModulesUI
{
    /// <summary>
    /// 045's Excel bill-detail imports behind the test login: ImportData's check and import of a sale bill's
    /// detail rows (the importer it resolves by name, its template, the rules the check applies before the
    /// database, the import up to its SQL), and the production import page.
    /// </summary>
    // alone: it boots the modules into the shared container and sets the program's login check
    [Collection("ContentRoot")]
    public class CoreModulesUIBillDetailImportTests : IClassFixture<ErpHostFixture>
    {
        private const string SaleDetail = "/CoreUI/Tools/Excel/Import/ImportData.gspx.ajax/";

        private static readonly string[] SaleCaptions = { "商品编号", "自由项", "计量单位", "仓库", "货位", "批号", "生产日期", "有效期至", "序列号", "数量", "单价", "折扣", "税率", "商品状态", "备注" };

        private readonly HttpClient client;

        public CoreModulesUIBillDetailImportTests(ErpHostFixture host)
        {
            client = host.Client;
        }

        /// <summary>a workbook of one sheet: the captions, then the rows (cells by caption)</summary>
        private static byte[] Sheet(string[] captions, params (string caption, string value)[][] rows)
        {
            var workbook = new XSSFWorkbook();
            var sheet = workbook.CreateSheet("sheet1");
            var head = sheet.CreateRow(0);
            for (int i = 0; i < captions.Length; i++) head.CreateCell(i).SetCellValue(captions[i]);
            for (int r = 0; r < rows.Length; r++)
            {
                var row = sheet.CreateRow(r + 1);
                foreach (var (caption, value) in rows[r]) row.CreateCell(System.Array.IndexOf(captions, caption)).SetCellValue(value);
            }
            using var stream = new MemoryStream();
            workbook.Write(stream);
            return stream.ToArray();
        }

        /// <summary>an upload as the import pages post it: the file, the other values as URL-encoded JSON</summary>
        private static async Task<string> Upload(HttpClient own, string path, object values, byte[] file, string name)
        {
            var form = new MultipartFormDataContent
            {
                { new StringContent(WebUtility.UrlEncode(JsonSerializer.Serialize(values))), "_dataField" },
                { new ByteArrayContent(file), "excelFile", name }
            };
            return await (await own.PostAsync(path, form)).Content.ReadAsStringAsync();
        }

        private static async Task<string> Post(HttpClient own, string path, string json) =>
            await (await own.PostAsync(path, new StringContent(json, Encoding.UTF8, "application/json"))).Content.ReadAsStringAsync();

        /// <summary>
        /// a session of its own behind the test login; leaving it logs the user out of the online list, whose
        /// count the licence checks of later tests read
        /// </summary>
        private sealed class Session : IDisposable
        {
            public readonly HttpClient Client;

            public Session(HttpClient client) => Client = client;

            public void Dispose()
            {
                Client.Dispose();
                LoginTestPage.LogOut();
            }
        }

        private async Task<Session> LoggedIn()
        {
            global::Galbenia.Web.Script.Settings.ILoginChecker = new CustomLoginChecker(); // as IocStartup registers it
            var session = new Session(new HttpClient { BaseAddress = client.BaseAddress });
            Assert.Equal("\"in\"", await Post(session.Client, "/Tests/TelriDorWeb/LoginTestPage.gspx.ajax/LogIn", "{}"));
            return session;
        }

        private static string[] Results(string cacheId) => ExcelDataCache.GetData(cacheId).Rows.Cast<DataRow>().Select(r => r["result"].ToString()).ToArray();

        private static object SalePage(string cacheId) =>
            new { ExcelType = 110001, CacheId = cacheId, ResultKeyId = "ResultKeyId_" + cacheId, ModelKeyId = "ModelKeyId_" + cacheId, InstanceName = "SaleBillDetailImport" };

        [Fact]
        public async Task ASaleBillsDetailRowsAreCheckedThenImportedUpToTheDatabase()
        {
            using var session = await LoggedIn();
            var own = session.Client;
            var page = SalePage("45a01");
            // the check: the page reads the sheet by the sale detail template and hands it to the importer it resolves by name
            string checkedSheet = await Upload(own, SaleDetail + "LoadExcel", page, Sheet(SaleCaptions, new[] { ("商品编号", "P001"), ("数量", "2"), ("单价", "9.5") }), "销售出库单明细.xlsx");
            Assert.Contains("\"affectcount\":1", checkedSheet.ToLowerInvariant());
            Assert.Equal(new[] { "导入成功！" }, Results("45a01"));

            // the import: the row goes to its lookups, which read the account database
            Assert.Equal("null", await Post(own, SaleDetail + "doImportData", JsonSerializer.Serialize(new { info = page })));
            Assert.Contains("establishing a connection to SQL Server", Results("45a01")[0]);
        }

        [Fact]
        public async Task TheCheckRefusesRowsWithoutAProductOrWithAQuantityThatIsNoNumberOrTooLong()
        {
            using var session = await LoggedIn();
            var own = session.Client;
            var sheet = Sheet(SaleCaptions,
                new[] { ("商品编号", ""), ("数量", "1") },
                new[] { ("商品编号", "P003"), ("数量", "两箱") },
                new[] { ("商品编号", "P004"), ("数量", "1234567890.12345678901") });

            await Upload(own, SaleDetail + "LoadExcel", SalePage("45a03"), sheet, "销售出库单明细.xlsx");
            Assert.Equal(new[]
            {
                "验证失败：商品编号不能为空，请确认后重试！",
                "验证失败：数量的值【两箱】必须为数值类型，请确认后重试！",
                "验证失败：您录入的数量的长度大于最大长度21 ,不支持导入，请确认后重试！",
            }, Results("45a03"));
        }

        [Fact]
        public async Task TheProductionImportPagesTemplateReadsTheTasksUserColumnsFromTheDatabase()
        {
            using var session = await LoggedIn();
            var own = session.Client;
            const string produce = "/CoreUI/Tools/Excel/Import/ProduceImportData.gspx.ajax/";
            // a production task's template takes the task's user columns from the account database
            string template = await Post(own, produce + "GetExcelName", "{\"excelType\":701001,\"cacheId\":\"45a02\",\"IsMaterial\":true,\"IsProcedure\":false}");
            Assert.Contains("establishing a connection to SQL Server", Regex.Unescape(template));
            // an upload that is no workbook is refused before the sheet is read
            Assert.Contains("请选择Excel文件！", Regex.Unescape(await Upload(own, produce + "LoadExcel",
                new { ExcelType = 701001, CacheId = "45a02", ResultKeyId = "ResultKeyId_45a02", ModelKeyId = "ModelKeyId_45a02", InstanceName = "SelfMadeTaskDetailImport" },
                Encoding.UTF8.GetBytes("P001,2"), "任务.csv")));
        }
    }
}

using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using NPOI.XSSF.UserModel;
using Xunit;

namespace Enterprise.Tests.AcWeb
{
    /// <summary>
    /// The program's start installs into the process-wide container, so it runs apart from the
    /// other hosts the tests start.
    /// </summary>
    [CollectionDefinition("AcWeb host", DisableParallelization = true)]
    public class AcWebHostCollection
    {
    }

    /// <summary>
    /// Ajax calls to the accounting pages at FxAc/&lt;page&gt;.gspx.ajax/&lt;Method&gt;.
    /// </summary>
    [Collection("AcWeb host")]
    public partial class AcWebPageTests : IClassFixture<AcWebHostFixture>
    {
        private readonly AcWebHostFixture host;

        public AcWebPageTests(AcWebHostFixture host)
        {
            this.host = host;
        }

        private static Task<HttpResponseMessage> Post(HttpClient client, string pageMethod, string json)
        {
            return client.PostAsync("/FxAc/" + pageMethod, new StringContent(json, Encoding.UTF8, "application/json"));
        }

        [Fact]
        public async Task TenantLoginBecomesTheSessionsLoginUser()
        {
            var client = host.NewClient();

            var login = await Post(client, "Test/tenant.gspx.ajax/Login", "{\"data\":{\"userid\":3}}");
            var user = await Post(client, "Test/tenant.gspx.ajax/GetLoginUserInfo", "{}");

            Assert.Equal("\"用户id：3 登陆\"", await login.Content.ReadAsStringAsync());
            Assert.EndsWith("登录用户：User__3\"", await user.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task VoucherNumberSortReachesItsServiceAndEndsAtTheDatabaseConnection()
        {
            var client = host.NewClient();
            await Post(client, "Test/tenant.gspx.ajax/Login", "{\"data\":{\"userid\":1}}");

            var response = await Post(client, "Pages/Accounting/VoucherNoSort.gspx.ajax/Processing", "{\"par\":{}}");
            string body = await response.Content.ReadAsStringAsync();

            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.Contains("establishing a connection to SQL Server", body);
            Assert.Contains("IVoucherNoSortServiceProxy.Sort", body);
            Assert.Contains("VoucherNoSortService.Sort", body);
        }

        // Reversing the account opening needs its own right; a user without it is refused before
        // the periods are read.
        [Fact]
        public async Task ReverseOpeningIsRefusedWithoutItsRight()
        {
            var clerk = host.NewClient();
            await Post(clerk, "Test/tenant.gspx.ajax/Login", "{\"data\":{\"userid\":3}}");

            var response = await Post(clerk, "Pages/BasicSet/AccountCloseing.gspx.ajax/Execute", "{}");

            Assert.Equal("{\"data\":false,\"code\":200,\"message\":\"没有反开账权限！\"}", await response.Content.ReadAsStringAsync());
        }

        // User 2 is the system user, who holds every right; the older Excel import page's template
        // download and upload need no database.
        [Fact]
        public async Task ExcelImportAccountTemplateHoldsTheImportColumnsUnderItsTitleRow()
        {
            var client = host.NewClient();
            await Post(client, "Test/tenant.gspx.ajax/Login", "{\"data\":{\"userid\":2}}");

            var response = await client.GetAsync("/FxAc/Pages/Sys/ExcelDataImport.gspx?type=DownloadTemplate&ImportType=1");
            var sheet = new XSSFWorkbook(new MemoryStream(await response.Content.ReadAsByteArrayAsync())).GetSheetAt(0);

            Assert.Equal("会计科目导入", sheet.GetRow(0).GetCell(0).StringCellValue);
            Assert.Equal("父类科目编号", sheet.GetRow(1).GetCell(0).StringCellValue);
            Assert.Equal("科目编号", sheet.GetRow(1).GetCell(1).StringCellValue);
        }

        // Opened with no import type the page holds no right, and its no-permission redirect ends
        // the page (Response.End): nothing after it writes into the answer, and the host goes on.
        [Fact]
        public async Task ExcelImportWithoutTheRightRedirectsToThePromptPageAndEndsThePage()
        {
            var client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false }) { BaseAddress = host.BaseAddress };
            await Post(client, "Test/tenant.gspx.ajax/Login", "{\"data\":{\"userid\":2}}");

            var response = await client.GetAsync("/FxAc/Pages/Sys/ExcelDataImport.gspx");
            var next = await client.GetAsync("/");

            Assert.Equal(HttpStatusCode.Found, response.StatusCode);
            Assert.StartsWith("/FxAc/Pages/Sys/Prompt.gspx?type=1&", response.Headers.Location.OriginalString);
            Assert.Equal("", await response.Content.ReadAsStringAsync());
            Assert.Equal(HttpStatusCode.Found, next.StatusCode);
        }

        [Fact]
        public async Task ExcelImportUploadBindsTheFileAndReadsTheSheet()
        {
            var client = host.NewClient();
            await Post(client, "Test/tenant.gspx.ajax/Login", "{\"data\":{\"userid\":2}}");
            var workbook = new XSSFWorkbook();
            var sheet = workbook.CreateSheet();
            sheet.CreateRow(0).CreateCell(0).SetCellValue("会计科目导入");
            sheet.CreateRow(1).CreateCell(0).SetCellValue("科目编号");
            sheet.CreateRow(2).CreateCell(0).SetCellValue("1001");
            var file = new MemoryStream();
            workbook.Write(file, true);

            var form = new MultipartFormDataContent
            {
                { new ByteArrayContent(file.ToArray()), "File", "account.xlsx" },
                { new StringContent("{\"ImportType\":1}"), "_dataField" }
            };
            var response = await client.PostAsync("/FxAc/Pages/Sys/ExcelDataImport.gspx.ajax/SaveFile", form);

            Assert.Equal("{\"data\":true,\"code\":200,\"message\":\"\"}", await response.Content.ReadAsStringAsync());
        }

        // The attachment's picture is read before anything is written; the read's error (no SQL
        // Server here) is the page's answer, and the host goes on serving.
        [Fact]
        public async Task ShowImageAnswersItsReadErrorAndTheHostGoesOn()
        {
            var client = host.NewClient();
            await Post(client, "Test/tenant.gspx.ajax/Login", "{\"data\":{\"userid\":2}}");

            var response = await client.GetAsync("/FxAc/Pages/Sys/ShowImage.gspx?id=1");
            var next = await Post(client, "Test/tenant.gspx.ajax/GetLoginUserInfo", "{}");

            Assert.Contains("SQL Server", await response.Content.ReadAsStringAsync());
            Assert.EndsWith("登录用户：User__2\"", await next.Content.ReadAsStringAsync());
        }

        // The batch delete of the vouchers made from business bills runs in one transaction; when
        // it fails (no SQL Server here) the page answers the error, not success.
        [Fact]
        public async Task BusinessBillVoucherBatchDeleteAnswersItsFailure()
        {
            var client = host.NewClient();
            await Post(client, "Test/tenant.gspx.ajax/Login", "{\"data\":{\"userid\":2}}");

            var response = await Post(client, "Pages/Accounting/BusinessBillVoucherImportBatch.gspx.ajax/BatchDelete",
                "{\"par\":[{\"BillType\":34,\"BillNumberId\":1}]}");
            string body = await response.Content.ReadAsStringAsync();

            Assert.Contains("\"data\":false", body);
            Assert.Contains("批量删除凭证异常", body);
        }
    }
}

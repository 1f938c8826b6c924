using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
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
    public class AcWebPageTests : IClassFixture<AcWebHostFixture>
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
    }
}

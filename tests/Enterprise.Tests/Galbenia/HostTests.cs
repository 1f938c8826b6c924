/*
 * Drives the running host over HTTP through the shared HostFixture client. It covers the root
 * redirect, a .gspx page rendered from its controller's data, the login redirect for a page that
 * needs a user, and the .ajax endpoint that binds posted JSON to a page method's parameters. Two
 * tests first change process-wide state: a static login-page registration and an IMethodIntercept
 * added to IocManager.Instance. Both act outside the fixture, so they outlast the test that makes
 * them. Ajax failures come back as 500 with a jsonerror header and an HTML-encoded message.
 */
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Enterprise.Tests.Galbenia
{
    public class HostTests : IClassFixture<HostFixture>
    {
        private readonly HostFixture host;

        public HostTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public async Task RootRedirectsToDefaultPage()
        {
            var response = await host.Client.GetAsync("/");

            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            Assert.Equal("/Default.gspx", response.Headers.Location.OriginalString);
        }

        [Fact]
        public async Task PageShowsItsControllersData()
        {
            // __Params carries the page's parameters as escaped JSON; minQty 4 keeps rows b (5)
            // and d (4) and drops c (3) and a (1).
            var response = await host.Client.GetAsync("/Tests/Galbenia/GridTestPage.gspx?__Params=" + System.Uri.EscapeDataString("{\"minQty\":4}"));
            string html = await response.Content.ReadAsStringAsync();

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Contains("<title>Lines over 4</title>", html);
            // Line breaks are stripped first because the regex dot does not match a newline; the
            // pattern also checks that b comes before d.
            Assert.Matches("<td>b</td>.*<td>d</td>", html.Replace("\r\n", ""));
            Assert.DoesNotContain("<td>c</td>", html);
        }

        [Fact]
        public async Task PageIsSentWithNoContentCodingWhenNotCompressed()
        {
            var response = await host.Client.GetAsync("/Tests/Galbenia/GridTestPage.gspx?__Params=" + System.Uri.EscapeDataString("{\"minQty\":4}"));

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Empty(response.Content.Headers.ContentEncoding);
        }

        [Fact]
        public async Task PageNeedingLoginSendsAnUnknownUserToTheLoginPage()
        {
            // The registration is made before the request, so the page knows where to send a
            // request that has no user.
            global::Galbenia.Web.Script.Page.RegisterLoginPage("Login.gspx", "userid");

            var response = await host.Client.GetAsync("/Tests/Galbenia/LoginTestPage.gspx?a=1");

            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            // The Redir value is the whole requested path and query, percent-encoded:
            // /Tests/Galbenia/LoginTestPage.gspx?a=1 with / as %2F, ? as %3F and = as %3D.
            Assert.Equal("Login.gspx?Redir=%2FTests%2FGalbenia%2FLoginTestPage.gspx%3Fa%3D1", response.Headers.Location.OriginalString);
        }

        /// <summary>
        /// Builds the ajax URL by appending the method name after .gspx.ajax/ and posts the JSON as
        /// UTF-8 application/json.
        /// </summary>
        private Task<HttpResponseMessage> Post(string method, string json)
        {
            return host.Client.PostAsync("/Tests/Galbenia/AjaxTestPage.gspx.ajax/" + method, new StringContent(json, Encoding.UTF8, "application/json"));
        }

        [Fact]
        public async Task AjaxBindsPostedJsonToParameters()
        {
            var response = await Post("Describe", "{\"count\":3,\"line\":{\"name\":\"bolt\",\"qty\":\"2.5\"},\"ids\":[1,2]}");

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // The answer is a JSON string of count, line name, qty, the ids joined by commas and
            // none for the absent note, separated by |; qty posted as the string "2.5" still
            // binds.
            Assert.Equal("\"3|bolt|2.5|1,2|none\"", await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task AjaxDecodesPercentUEscapesAndLeavesOtherPercentTextAlone()
        {
            var response = await Post("Describe", "{\"count\":1,\"line\":{\"name\":\"b%u006Flt\",\"qty\":1},\"ids\":[],\"note\":\"50%up\"}");

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // %u006F turns b%u006Flt into bolt, while 50%up has no four-hex-digit escape and is
            // kept as written; only the start of the answer is compared.
            Assert.StartsWith("\"1|bolt|1||50", await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task AjaxAnswersEntityClassWithLowerCaseKeys()
        {
            var response = await Post("Double", "{\"line\":{\"Name\":\"nut\",\"Qty\":1.5}}");

            // Keys posted as Name and Qty bind, and the answer's keys come back lower-case; qty
            // 1.5 doubled gives 3.0.
            Assert.Equal("{\"name\":\"nut\",\"qty\":3.0}", await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task AjaxReadsRowsAndMembersWhoseNamesDifferOnlyInCase()
        {
            var response = await Post("Rows", "{\"rows\":[{\"qty\":4}],\"filter\":{\"FromBillNumberId\":2}}");

            // the rows' items are hash objects; the filter's key goes to the member written so; of the two
            // lower-case keys the first declared member takes it
            Assert.Equal("{\"billtype\":6}", await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task AjaxRunsTheRegisteredMethodInterceptorBeforeTheCall()
        {
            // The interceptor goes into the process-wide container before either post; a count of
            // -1 is refused before the method runs, while 2 passes through.
            global::Galbenia.Dependency.IocManager.Instance.RegisterIfNot<global::Galbenia.Web.Script.IMethodIntercept, AjaxTestPage.GuardIntercept>();

            var allowed = await Post("Guarded", "{\"count\":2}");
            var refused = await Post("Guarded", "{\"count\":-1}");

            Assert.Equal("\"ran 2\"", await allowed.Content.ReadAsStringAsync());
            Assert.Equal(HttpStatusCode.InternalServerError, refused.StatusCode);
            Assert.Contains("refused by the interceptor", await refused.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task AjaxAnswersAnErrorWhenAParameterIsMissingOrCannotBeBound()
        {
            // The first post leaves count out entirely, and the second gives it a string that
            // cannot take its type. Both come back as 500 with the message HTML-encoded, so quotes
            // appear as &#39;.
            var missing = await Post("Describe", "{\"line\":{},\"ids\":[]}");
            var wrongType = await Post("Describe", "{\"count\":\"many\",\"line\":{},\"ids\":[]}");

            Assert.Equal(HttpStatusCode.InternalServerError, missing.StatusCode);
            Assert.Equal("true", string.Join("", missing.Headers.GetValues("jsonerror")));
            Assert.Contains("missing value for parameter: &#39;count&#39;", await missing.Content.ReadAsStringAsync());
            Assert.Contains("value of parameter &#39;count&#39;", await wrongType.Content.ReadAsStringAsync());
        }
    }
}

using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Enterprise.Tests.TelriDorWeb;
using Microsoft.AspNetCore.SignalR.Client;
using TelriDor.Web.Authorizations;
using Xunit;

namespace Enterprise.Tests.TelriDorSkinsTest
{
    /// <summary>
    /// 035's skins test page at the program's address (/Tests/SkinsTest.gspx, here under the PathMap folder
    /// Program): its push test, behind the test login, reaches the logged-in user's clients on the program's
    /// hub (/commonHub) through the real-time notifier; the page opens with its sample list.
    /// </summary>
    // alone: it boots the modules into the shared container and sets the program's login check
    [Collection("ContentRoot")]
    public class SkinsTestPageTests : IClassFixture<ErpHostFixture>
    {
        private readonly Uri root;

        public SkinsTestPageTests(ErpHostFixture host)
        {
            root = host.Client.BaseAddress;
        }

        private static async Task<HubConnection> Connect(Uri root, CookieContainer session, TaskCompletionSource<JsonElement> received)
        {
            var hub = new HubConnectionBuilder().WithUrl(new Uri(root, "/commonHub"), o => o.Cookies = session).Build();
            hub.On<JsonElement>("getNotification", n => received.TrySetResult(n));
            await hub.StartAsync();
            return hub;
        }

        [Fact]
        public async Task TheSkinsPagesPushReachesTheLoggedInUsersClientsAlone()
        {
            global::Galbenia.Web.Script.Settings.ILoginChecker = new CustomLoginChecker(); // as IocStartup registers it
            var session = new CookieContainer();
            using var own = new HttpClient(new HttpClientHandler { CookieContainer = session }) { BaseAddress = root };
            async Task<string> Call(string path) => await (await own.PostAsync(path, new StringContent("{}", Encoding.UTF8, "application/json"))).Content.ReadAsStringAsync();
            var toUser = new TaskCompletionSource<JsonElement>();
            var toOther = new TaskCompletionSource<JsonElement>();
            try
            {
                Assert.Equal("\"in\"", await Call("/Tests/TelriDorWeb/LoginTestPage.gspx.ajax/LogIn"));
                await using var user = await Connect(root, session, toUser);
                await using var other = await Connect(root, new CookieContainer(), toOther); // a client with no login

                Assert.Equal("null", await Call("/Program/Tests/SkinsTest.gspx.ajax/SendMesssage"));

                var pushed = await toUser.Task.WaitAsync(TimeSpan.FromSeconds(10));
                Assert.Equal((3, 5), (pushed.GetProperty("tenantId").GetInt32(), pushed.GetProperty("userId").GetInt32())); // the login's account and user
                var notification = pushed.GetProperty("notification");
                Assert.Equal("SkinsTest", notification.GetProperty("entityTypeName").GetString());
                Assert.Equal("w", notification.GetProperty("data").GetProperty("properties").GetProperty("Message").GetString());
                await Task.Delay(500);
                Assert.False(toOther.Task.IsCompleted);
            }
            finally
            {
                LoginTestPage.LogOut();
            }
        }

        [Fact]
        public async Task TheSkinsPageOpensWithItsSampleListDisabledItemFirstThenByKeyDescending()
        {
            using var own = new HttpClient { BaseAddress = root };
            string page = await own.GetStringAsync("/Program/Tests/SkinsTest.gspx");
            const string rows = "<tr><td>99</td><td>sdfd</td><td>232</td><td>False</td></tr><tr><td>4</td><td>item4</td><td>4</td><td>True</td></tr><tr><td>3</td><td>item3</td><td>3</td><td>False</td></tr><tr><td>2</td><td>item2</td><td>2</td><td>True</td></tr><tr><td>1</td><td>item1</td><td>1</td><td>False</td></tr><tr><td>0</td><td>item0</td><td>0</td><td>True</td></tr>";
            Assert.Contains("<section data-name=\"list3\"><h2>list3</h2><table><thead><tr><th>id</th><th>text</th><th>key</th><th>enable</th></tr></thead><tbody>" + rows, page);
            // the list's data source pages the same items
            Assert.Contains("<section data-name=\"SFList\"><h2>SFList</h2><p class=\"ItemCount\">6</p><table><thead><tr><th>id</th><th>text</th><th>key</th><th>enable</th></tr></thead><tbody>" + rows, page);
        }
    }
}
